/*
 * Static helpers that derive packing counts, weights and carton volumes for shopping cart items.
 * Pieces are grouped into units by PiecesPerUnit, and units into cartons by UnitsPerCarton. When
 * there is no carton size, the product's FixedUnits flag decides whether each unit counts as its
 * own carton or the whole order counts as one carton of units. GetItemDimensionsValues returns
 * these counts in a new object, while GetShoppingCartItemCartonData writes them onto the item
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Models;

namespace DataLayer.Services.TransportationCosts
{
    /// <summary>
    /// Counts for one item: full cartons, units left over after them, the total in units, and
    /// whether carton sizes were used.
    /// </summary>
    public class ShopingCartItemsPackegesNumbers
    {
        public int NumberOfCartons { get; set; }
        public int NumberOfRemainingUnits { get; set; }
        public int TotalNumberOfUnits { get; set; }
        public bool CalculatedByCartons { get; set; }
    }
    
    public class GetShoppingCartItemWeightCalculator
    {
        public static void GetWhatWeNeedForSubroder(IEnumerable<ShoppingCartItemPrice> items)
        {
        }

        /// <summary>
        /// When UnitsPerCarton is missing or not positive, item.product and its FixedUnits must be
        /// set, because .Value is read. A missing or non-positive PiecesPerUnit counts as 1.
        /// </summary>
        public static ShopingCartItemsPackegesNumbers GetItemDimensionsValues(ShoppingCartItemPrice item)
        {
            var result = new ShopingCartItemsPackegesNumbers();

            decimal numberOfRemainingPieces = (decimal)item.OrderedQuantity;
            int piecesPerUnit = 1;
            if (item.PiecesPerUnit != null && item.PiecesPerUnit > 0)
            {
                piecesPerUnit = item.PiecesPerUnit.Value;
            }

            if (item.UnitsPerCarton != null && item.UnitsPerCarton > 0)
            {
                // Example: 25 pieces at 2 per unit and 4 units per carton give floor(25 / 8) = 3
                // cartons and ceil(12.5 - 12) = 1 remaining unit, so a partial unit is rounded up
                // to a whole one.
                result.NumberOfCartons  = (int)Math.Floor(numberOfRemainingPieces/(decimal)(piecesPerUnit * item.UnitsPerCarton.Value));
                result.NumberOfRemainingUnits = (int)Math.Ceiling((numberOfRemainingPieces/(decimal) piecesPerUnit) - (decimal)( result.NumberOfCartons * item.UnitsPerCarton.Value));
                result.TotalNumberOfUnits = (result.NumberOfCartons * item.UnitsPerCarton.Value + result.NumberOfRemainingUnits);
                result.CalculatedByCartons = true;
            }
            else
            {
                // With FixedUnits, 25 pieces at 2 per unit give 12 single-unit cartons and no
                // remainder, and the half unit is dropped. Without it, they give one carton
                // holding ceil(12.5) = 13 units.
                if (item.product.FixedUnits.Value)
                {
                    result.NumberOfCartons = (int)Math.Floor(numberOfRemainingPieces / (decimal)piecesPerUnit);
                    result.NumberOfRemainingUnits = 0;
                }
                else
                {
                    result.NumberOfCartons = 1;
                    result.NumberOfRemainingUnits = (int)Math.Ceiling((numberOfRemainingPieces / (decimal)piecesPerUnit));
                }
                result.CalculatedByCartons = false;
            }

            // Sets the total for both branches: cartons times carton size plus the remainder when
            // packing by cartons, otherwise the carton count for FixedUnits and the remaining
            // units for the rest.
            result.TotalNumberOfUnits = result.CalculatedByCartons
                ? (result.NumberOfCartons * item.UnitsPerCarton.Value + result.NumberOfRemainingUnits)
                : (item.product.FixedUnits.Value ? result.NumberOfCartons : result.NumberOfRemainingUnits);
            return result;
        }

        public static float GetItemMassByProductMass(ShoppingCartItemPrice item, ShopingCartItemsPackegesNumbers packegesNumbers)
        {
            if (item.CartonWeight != null && item.CartonWeight > 0)
            {
            }
            else
            {
            }
            return 0;
        }


        /// <summary>
        /// Only items that still carry transport costs are counted. Each adds quantity × UnitWeight
        /// ÷ PiecesPerUnit, with a null or non-positive PiecesPerUnit treated as 1; for example, 10
        /// × 2.5 ÷ 5 = 5.
        /// </summary>
        public static float GetOrderWeight(IEnumerable<ShoppingCartItemPrice> items)
        {
            return (float)items.Where(oi =>
                    oi.isTransportationFree == false &&
                    oi.IsPickupatWarehouse == false &&
                    oi.DisableTransportationCostCalculation == false)
                .Select(oi => oi.OrderedQuantity * oi.UnitWeight / (oi.PiecesPerUnit > 0 ? oi.PiecesPerUnit.Value : 1)).Sum();
        }


        /// <summary>
        /// Unlike GetOrderWeight, this divides by PiecesPerUnit as given, so callers must supply a
        /// positive value.
        /// </summary>
        public static float GetShoppingCartItemItemWeight(ShoppingCartItemPrice item)
        {
            return (float)(item.OrderedQuantity * item.UnitWeight / item.PiecesPerUnit);
        }

        public static float GetOrderVolume(IEnumerable<ShoppingCartItemPrice> items)
        {
            return 0;
        }

        /// <summary>
        /// Does nothing unless PiecesPerUnit is positive. It computes the same counts as
        /// GetItemDimensionsValues but stores them on the item. CartonWeight becomes UnitWeight
        /// times units per carton, UnitWeight alone for FixedUnits (leaving NumberOfUnits
        /// unchanged), or the whole order's weight for a single carton.
        /// </summary>
        public static void GetShoppingCartItemCartonData(ShoppingCartItemPrice item)
        {
            if (item.PiecesPerUnit > 0)
            {
                if (item.UnitsPerCarton > 0)
                {
                    item.NumberOfCartons = (int)Math.Floor((decimal)item.OrderedQuantity / (decimal)item.PiecesPerUnit /(decimal) item.UnitsPerCarton);
                    item.NumberOfUnits = (int)Math.Ceiling((decimal)item.OrderedQuantity / (decimal)item.PiecesPerUnit - (decimal)(item.NumberOfCartons * item.UnitsPerCarton));
                    item.CartonWeight = (double)((decimal)item.UnitWeight * (decimal?)item.UnitsPerCarton);
                }
                else
                {
                    if (item.product.FixedUnits.Value)
                    {
                        item.NumberOfCartons = (int)Math.Floor((decimal) item.OrderedQuantity / (decimal)item.PiecesPerUnit);
                        item.CartonWeight = item.UnitWeight;
                    }
                    else
                    {
                        item.NumberOfCartons = 1;
                        item.CartonWeight = (double)((item.OrderedQuantity * item.UnitWeight) / item.PiecesPerUnit);
                        item.NumberOfUnits = (int) Math.Ceiling((decimal) item.OrderedQuantity/(decimal)item.PiecesPerUnit);
                    }
                }
            }
        }
        /// <summary>
        /// Each carton dimension is divided by 100 before multiplying, so 40, 30 and 20 give 0.4 ×
        /// 0.3 × 0.2 = 0.024. The result is null when any dimension is missing or not positive.
        /// </summary>
        public static double? GetShoppingCartItemCartonVolumeByCartonDimensions(ShoppingCartItemPrice item)
        {
            if (IsValidCartongDimension(item.product))
            {
                return item.product.CartonHeight.Value / 100 * item.product.CartonWidth.Value / 100 * item.product.CartonDepth.Value / 100;
            }

            return null;
        }
        
        /// <summary>
        /// Unit volume, scaled the same way, is multiplied by UnitsPerCarton; a null UnitsPerCarton
        /// makes the result null through nullable arithmetic.
        /// </summary>
        public static double? GetShoppingCartItemCartonVolumeByUnitDimensions(ShoppingCartItemPrice item)
        {
            if (IsValidUnitDimension(item.product))
            {
                var unitVolume = item.product.UnitHeight / 100 * item.product.UnitWidth / 100 * item.product.UnitDepth / 100;
                double? unitsPerCarton = item.UnitsPerCarton;
                return unitVolume * unitsPerCarton;
            }

            return null;
        }
        
        private static bool IsValidUnitDimension(Models.Product product)
        {
            return IsValidDimension(product.UnitHeight) && IsValidDimension(product.UnitWidth) && IsValidDimension(product.UnitDepth);
        }
        
        private static bool IsValidCartongDimension(Models.Product product)
        {
            return IsValidDimension(product.CartonHeight) && IsValidDimension(product.CartonWidth) && IsValidDimension(product.CartonDepth);
        }

        private static bool IsValidDimension(double? dimension)
        {
            return dimension != null && dimension > 0;
        }
    }
}
