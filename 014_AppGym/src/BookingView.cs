/*
 * Wraps a booking, with an optional line, resource and item, for display. Start and end come from
 * the line when one is set, otherwise from the booking. Missing entities fall back to a fixed
 * string. The Lines and Resources lists take priority over the single Line and Resource whenever
 * they are not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Strings;
using Warehouse.Business.Entities;
using Warehouse.Business.Resv;

namespace App.Gym;

public sealed class BookingView
{
	public Booking Booking = null!;

	public BookingLine? Line;

	public Resource? Resource;

	public Item? Item;

	public DateTime Start => Line?.StartDate ?? Booking.StartDate;

	public DateTime End => Line?.EndDate ?? Booking.EndDate;

	public string? ItemName => (Item == null) ? StringTable.GetString20() : Item.Name;

	public string? ResourceName => (Resource == null) ? StringTable.GetString20() : Resource.Name;

	public string ResourcesText
	{
		get
		{
			if (Resources.Count <= 0)
			{
				return ResourceName;
			}
			return string.Join(StringTable.GetString21(), Resources.Select((Resource resource) => resource.Name));
		}
	}

	/// <summary>
	/// This always reads Booking, so Booking must be set even when Line is present.
	/// </summary>
	public string? PartnerName => Partner.Cache.GetById(Booking.PartnerId)?.Name ?? StringTable.GetString20();

	/// <summary>
	/// Example: lines priced 10 with quantity 2 and 5 with quantity 1 give 25. With no lines and no
	/// Line, the price is 0.
	/// </summary>
	public double Price
	{
		get
		{
			if (Lines.Count <= 0)
			{
				if (Line == null)
				{
					return 0.0;
				}
				return Line.Price * Line.Qty;
			}
			return Lines.Sum((BookingLine line) => line.Price * line.Qty);
		}
	}

	public List<BookingLine> Lines = new List<BookingLine>();

	public List<Resource> Resources = new List<Resource>();
}
