/*
 * Answers, for one order item, whether its ID appears on any of the given invoices or delivery
 * notes, and reads the date it reached the delivery-note-generated state.
 */
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using static WebService.Controllers.DeliveryNotesController;

namespace WebService.Controllers
{
    public partial class ReportsController : ApiController
    {
	private bool isOrderItemOnInvoice(OrderItem oi, List<InvoiceItemDetails> OrderInvoices)
	{
	    if (OrderInvoices != null)
	    {
		foreach (InvoiceItemDetails oinvoice1 in OrderInvoices)
		{
		    // InvoiceData is dynamic, so Suborders, OrderItems and OrderItemID are resolved at run
		    // time.
		    dynamic oinvoice = oinvoice1.InvoiceData;
		    if (oinvoice.Suborders != null && oinvoice.Suborders.Count > 0)
		    {
			foreach (dynamic suborder in oinvoice.Suborders)
			{
			    if (suborder.OrderItems != null && suborder.OrderItems.Count > 0)
			    {
				foreach (dynamic invoiceOi in suborder.OrderItems)
				{
				    // Items match by OrderItemID alone, and the first match ends the whole search.
				    if (invoiceOi.OrderItemID == oi.OrderItemID)
				    {
					return true;
				    }
				}
			    }
			}
		    }
		}
	    }
	    return false;
	}
	private bool isOrderItemOnDeliveryNote(OrderItem oi, List<DeliveryNoteListItem> OrderDeliveryNotes)
	{
	    if (OrderDeliveryNotes != null)
	    {
		foreach (DeliveryNoteListItem oDeliveryNote in OrderDeliveryNotes)
		{
		    if (oDeliveryNote.OrderItems != null)
		    {
			foreach (OrderItem deliveryOi in oDeliveryNote.OrderItems)
			{
			    if (deliveryOi.OrderItemID == oi.OrderItemID)
			    {
				return true;
			    }
			}
		    }
		}
	    }
	    return false;
	}
	private DateTime? orderItemDeliveryNoteGeneratedDate(OrderItem oi)
	{
	    if (oi.OrderItemStates != null)
	    {
		// Lowercasing StateCode makes the state match ignore case, and only the first matching
		// state is read.
		var OrderItemState = oi.OrderItemStates.Where(x => x.StateCode.ToLower() == "delivery_note_generated").FirstOrDefault();
		if (OrderItemState != null)
		{
		    if (OrderItemState.Properties != null)
		    {
			var generatedDate = OrderItemState.Properties;
			if (generatedDate != null)
			{
			    try
			    {
				// A date that fails to convert is caught and falls through to null.
				return Convert.ToDateTime(generatedDate.date);
			    }
			    catch { }
			}
		    }
		}
	    }
	    // Null covers no states, no matching state, no properties, or an unconvertible date.
	    return null;
	}
    }
}
