namespace Models
{
    public class CustomerProductPrintPrice
    {
        public int? LogoTypeID { get; set; } // LogoTypeID is mapped to PrintingMethodID
        public string LogoTypeName { get; set; } // LogoTypeName is mapped to Name in Lookup table of type PrintingType
        public int? NumberOfColors { get; set; }

        public int? LogoPositionID { get; set; }
        public string LogoPositionDescription { get; set; } // Mapped to Description of LogoPositions table

        public int? LogoMaxAreaID { get; set; }
        public string LogoMaxAreaDescription { get; set; } // Mapped to LogoSize of LogoSizes table

        public bool? isFixedLogo { get; set; }
    }
}
