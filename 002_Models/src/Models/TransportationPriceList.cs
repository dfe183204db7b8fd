/*
 * Price list with its organisation ID and title; ValidFrom and ValidThru are non-nullable and
 * default to DateTime.MinValue when unset.
 */
using System;

namespace Models
{
    public class TransportationPriceList
    {
        public int PriceListID { get; set; }
        public int TransportationOrganisationID { get; set; }
        public string TransportationOrganisationTitle { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidThru { get; set; }
    }
}
