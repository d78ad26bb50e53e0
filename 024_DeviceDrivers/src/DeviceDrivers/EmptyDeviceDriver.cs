/*
 * Driver with no members of its own; all behaviour comes from ConnectorDriverBase over
 * EmptyDeviceConnector.
 */
using System;
using Warehouse.Business.Devices;
using Warehouse.Hardware;

namespace DeviceDrivers;

public class EmptyDeviceDriver : ConnectorDriverBase<EmptyDeviceConnector>, IDisposable, IAddinDriver, IConnectableDevice, ICashReceiptPrinterController
{
   public EmptyDeviceDriver()
   {

   }
}
