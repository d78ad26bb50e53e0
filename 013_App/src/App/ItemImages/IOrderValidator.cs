/*
 * Add-in extension point: implementations take a sale and return a boolean verdict.
 */
namespace App.ItemImages
{
  [ValtaTro.Addins.TypeExtensionPoint ("/Warehouse/Order/Validator")]
  public interface IOrderValidator
  {
    bool Validate (Warehouse.Business.Operations.Sale order);
  }
}
