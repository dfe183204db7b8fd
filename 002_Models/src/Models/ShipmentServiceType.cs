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
    }
}
