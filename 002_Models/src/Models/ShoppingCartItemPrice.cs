using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class ShoppingCartItemPrice
    {
        public int? ShoppingCartID { get; set; } // When this ShoppingCartItemIDs are used in to pass to other API's, then this value can be passed as ShoppingCartID
        public int? ShoppingCartItemID { get; set; }
        [Required]
        public int ProductID { get; set; }
        public int? SupplierID { get; set; }
        
        public Product product { get; set; }
        public string ProductName { get; set; }
        public string ProductIdManual { get; set; }
        public bool isSampleWithoutLogo { get; set; }
        public bool isSampleWithLogo { get; set; }

        [Required] // made required as the external API does not accept empty value for the deliveryDate System.Datetime()
        public DateTime DeliveryDate { get; set; }
        public int? ProductionLineID { get; set; }
        public ProductionLine productionLine { get; set; }
        public int? ProductGroupID { get; set; }
        public int? ProductBatchID { get; set; }
        public bool? isInternalStockProduct { get; set; } // can be used to compare with the entry in table
        public string ProductUnitName { get; set; }

        [Required]
        public int OrderedQuantity { get; set; } // Actual Quantity used for price calculation
        public int? TotalOrderedQuantityForBatch { get; set; } // Will be available only when products are in batch. Will have the OrderedQuantity of the entire batch
        public int? TotalQuantity { get; set; } // Available quantity for order when the total quantity is less than OrderedQuantity
        public decimal? ProductPrice { get; set; }
        public decimal? TotalProductPrice { get; set; }

        public List<ShoppingCartItemLogoPrice> Logos { get; set; }
        public decimal? TotalLogosPrice { get; set; }

        public List<ShoppingCartItemAdditionalCostPrice> AdditionalCosts { get; set; }
        public decimal? TotalAdditionalCostsPrice { get; set; }

        public List<ShoppingCartItemGovernmentalCostPrice> GovernmentalCosts { get; set; }
        public decimal? TotalGovernmentalCostsPrice { get; set; }

        public decimal? TotalWithoutTransportationCost { get; set; }

        /*Transportation Origin Starts*/
        // These origin values should be passed only for certain warehouses, such as 3PL
        // base on this tansportation value, the cost will be calculated
        public string TransportationOriginAddress { get; set; }
        public string TransportationOriginCity { get; set; }
        public string TransportationOriginPostalCode { get; set; }
        public string SupplierUndersupplierCountry { get; set; }
        public string TransportationOriginCountry { get; set; }
        public string TransportationOriginPhoneNumber { get; set; }
        public string TransportationOriginContactPerson { get; set; }
        public string TransportationOriginCompanyName { get; set; }
        public string TransportationOrganisation { get; set; }
        public decimal? TransportationCost { get; set; }
        public bool? isTransportationFree { get; set; }
        public bool? DisableTransportationCostCalculation { get; set; } // Will be true if IsPickupFromSupplier is false and no values are filled in address and warehouse fails to load. 
        public bool? isTransportationHandlingCostFree { get; set; }
        public bool? isTransportationCalculated { get; set; }
        public string TransportationNote { get; set; }
        public decimal? TransportationHandlingCost { get; set; }
        public int? NumberOfCartons { get; set; }
        public double? CartonWeight { get; set; }
        public double? CartonWeightOnProduct { get; set; }
        public double? CartonVolume { get; set; }
        public int? NumberOfUnits { get; set; }
        public double? UnitWeight { get; set; }
        public int? PiecesPerUnit { get; set; }
        public int? UnitsPerCarton { get; set; }
        public int? UnitsOnPallet { get; set; }
        public bool? IsProductUnitPalette { get; set; }
        public int? NumberOfPalettes { get; set; }

        public decimal? TotalWithTransportationCost { get; set; }

        public int? SuborderID { get; set; }
        public decimal? SuborderTransportationCost { get; set; }
        public decimal? SuborderTransportationBasicCost { get; set; }
        public decimal? SuborderTransportationHandlingCost { get; set; }
        public decimal? SuborderTransportationHandlingCostWithVAT { get; set; }

        public bool? ExcludeItem { get; set; } // can be used to compare with isValid flag
        public bool? isItemValid { get; set; }
        public bool? isVisible { get; set; }

        public bool? isTransportationThroughHub { get; set; }
        public string TransportationHubAddress { get; set; }
        public string TransportationHubCity { get; set; }
        public string TransportationHubPostalCode { get; set; }
        public string TransportationHubCountry { get; set; }
        public string TransportationOrganisationFromHub { get; set; }
        // when transportation is through an API service, these transportation details are added
        public string TransportationServiceType { get; set; }
        public decimal? APIServiceTransportationcost { get; set; }
        public string APITransportationService { get; set; }
        // when transportation is through UPS spot, this UPS API transportation details are added
        public decimal? UPSAPIServiceTransportationcost { get; set; }
        public string TGIAPITransportationService { get; set; }
        // Transportation is through GLS API Start
        public int? WarehouseID { get; set; }
        public string WarehouseAddress { get; set; }
        public string WarehouseCity { get; set; }
        public string WarehousePostalCode { get; set; }
        public string WarehouseCountry { get; set; }
        public string WarehousePhoneNumber { get; set; }
        public string WarehouseContactPerson { get; set; }
        public string WarehouseCompanyName { get; set; }

        public string originAddress { get; set; }
        public string originCity { get; set; }
        public string originPostalCode { get; set; }
        public string originCountry { get; set; }
        public string originPhoneNumber { get; set; }
        public string originPersonName { get; set; }
        public string originCompanyName { get; set; }
        public bool? isInvertedGLS { get; set; }
        // Transportation is through GLS API End

        // Transportation is through UPS API Start
        public bool? isTransportationThroughUPS { get; set; }
        // Transportation is through UPS API End

        public decimal? HandlingPricePerOrderItem { get; set; }
        public decimal? MinimumHandlingPricePerSuborder { get; set; }
        public bool? IsPickupatWarehouse { get; set; }
        public string ShippingMethod { get; set; }
        public decimal? OrderitemCustomFee { get; set; }

        public decimal? WSASuborderTransportationBasicCost { get; set; }
        public decimal? WSATransportationCost { get; set; }
        public DateTime? EstimatedArrivalDate { get; set; }
        public decimal? OrderitemShippingFee { get; set; }
    }
}
