/*
 * Header values for a stock export: date, sales unit, register and comment.
 */
using System;

namespace App.Export;

public class ExportHeader
{
	public DateTime Date { get; set; }

	public string SalesUnitName { get; set; }

	public string RegisterName { get; set; }

	public string Comment { get; set; }
}
