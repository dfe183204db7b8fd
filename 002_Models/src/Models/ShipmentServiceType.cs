/*
 * Shipment service types with fixed codes; Unavailable is 0, so an unset field reads as
 * Unavailable, and no member uses codes 1 to 12.
 */
namespace Models
{
    public enum DSVShipmentServiceType
    {
        Unavailable = 0,
        Parcel = 13,
        ExportEco = 14,
        Export = 15,
        XTrade = 16,
        ImportEco = 17,
        EC_Pallet_1_Day_Non_Stackable = 18,
        EC_Pallet_2_Day_Non_Stackable = 19,
        EC_Pallet_Direct_Economy_to_Talritor = 20,
    }
}
