/*
 * Describes one logo on a cart item. It holds the print price and number of colours; the logo
 * type, position and max area, each as an ID with its text; FileName and FileNameOriginal; two
 * comments; isEmailLogoLater; and DisableLogoColors next to the OrderLogoColors string list.
 */
using System.Collections.Generic;

namespace Models
{
    public class ShoppingCartItemLogo
    {
        public int? PrintPriceID { get; set; }
        public int? NumberOfColors { get; set; }
        public int? LogoTypeID { get; set; }
        public string LogoTypeName { get; set; }
        public string PrintPriceDescription { get; set; }
        public int? LogoPositionID { get; set; }
        public string LogoPositionDescription { get; set; }
        public int? LogoMaxAreaID { get; set; }
        public string LogoMaxAreaDescription { get; set; }
        public string FileName { get; set; }
        public string FileNameOriginal { get; set; }
        public string LogoPositionComment { get; set; }
        public string Comment { get; set; }
        public bool? isEmailLogoLater { get; set; }
        public bool? DisableLogoColors { get; set; }
        public List<string> OrderLogoColors { get; set; }
    }
}
