-- Procedures and functions of the shopping cart, cart prices and transport costs.
DELIMITER //

CREATE FUNCTION IF NOT EXISTS GETDATE() RETURNS DATETIME NOT DETERMINISTIC
RETURN NOW() //

-- converts an amount between currencies by the customer's exchange rates now in force (else any list in force)
CREATE FUNCTION IF NOT EXISTS ConvertAmount(pCustomerID INT, pFromCurrencyID INT, pToCurrencyID INT, pAmount DECIMAL(18,4)) RETURNS DECIMAL(18,4)
BEGIN
  DECLARE vListID INT;
  IF pToCurrencyID IS NULL OR pFromCurrencyID = pToCurrencyID THEN
    RETURN pAmount;
  END IF;
  SELECT l.CurrencyExchangeRateListID INTO vListID FROM CurrencyExchangeRateLists l
  WHERE l.ValidFrom <= NOW() AND l.ValidTo > NOW()
  ORDER BY l.CustomerID = pCustomerID DESC, l.ValidFrom DESC LIMIT 1;
  RETURN pAmount * (SELECT r.ExchangeRate FROM CurrencyExchangeRates r WHERE r.CurrencyExchangeRateListID = vListID AND r.CurrencyID = pFromCurrencyID LIMIT 1)
                 / (SELECT r.ExchangeRate FROM CurrencyExchangeRates r WHERE r.CurrencyExchangeRateListID = vListID AND r.CurrencyID = pToCurrencyID LIMIT 1);
END //

CREATE FUNCTION ShoppingCart_CountryID(pCode VARCHAR(10)) RETURNS INT
RETURN (SELECT c.CountryID FROM Countries c WHERE c.Alpha2Code = pCode LIMIT 1) //

-- the price of a weight by the price details of the price lists in force (of one organisation, or of any), in DKK:
-- the smallest interval that holds the weight, else the price per kilo
CREATE FUNCTION ShoppingCart_PriceDetailsCost(pOrganisation VARCHAR(100), pOrigin VARCHAR(10), pDestination VARCHAR(10), pMass DECIMAL(18,4), pMoment DATETIME) RETURNS DECIMAL(18,4)
BEGIN
  DECLARE vPrice DECIMAL(18,4);
  SELECT d.Price INTO vPrice FROM TransportationPriceDetails d
  JOIN TransportationPriceLists pl ON pl.PriceListID = d.PriceListID
  JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
  WHERE (pOrganisation IS NULL OR o.Title = pOrganisation) AND pl.ValidFrom <= pMoment AND pl.ValidThru >= pMoment
    AND d.SendingFrom = ShoppingCart_CountryID(pOrigin) AND d.SendingTo = ShoppingCart_CountryID(pDestination)
    AND d.CalculationType = 'Interval' AND d.Mass >= pMass
  ORDER BY d.Mass, d.Price LIMIT 1;
  IF vPrice IS NULL THEN
    SELECT d.Price * pMass INTO vPrice FROM TransportationPriceDetails d
    JOIN TransportationPriceLists pl ON pl.PriceListID = d.PriceListID
    JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
    WHERE (pOrganisation IS NULL OR o.Title = pOrganisation) AND pl.ValidFrom <= pMoment AND pl.ValidThru >= pMoment
      AND d.SendingFrom = ShoppingCart_CountryID(pOrigin) AND d.SendingTo = ShoppingCart_CountryID(pDestination)
      AND d.CalculationType = 'PerKilo'
    ORDER BY d.Price LIMIT 1;
  END IF;
  RETURN IFNULL(vPrice, 0);
END //

-- a shipment sent in several pieces is priced a piece at a time, each piece carrying its share of the mass
CREATE FUNCTION ShoppingCart_PiecesCost(pOrganisation VARCHAR(100), pOrigin VARCHAR(10), pDestination VARCHAR(10), pMass DECIMAL(18,4), pMoment DATETIME,
  pPieces INT) RETURNS DECIMAL(18,4)
RETURN IF(IFNULL(pPieces, 0) > 1, pPieces * ShoppingCart_PriceDetailsCost(pOrganisation, pOrigin, pDestination, pMass / pPieces, pMoment),
  ShoppingCart_PriceDetailsCost(pOrganisation, pOrigin, pDestination, pMass, pMoment)) //

-- a volume item goes in its units, any other shipment in its packages
CREATE FUNCTION GetTransportationCosts(DestinationCountryCode VARCHAR(10), OriginCountryCode VARCHAR(10), Mass DECIMAL(18,4), MomentOfPayment DATETIME,
  NumberOfPackages INT, NumberOfUnits INT, CurrencyID INT, IsVolumeItem INT) RETURNS DECIMAL(18,4)
RETURN ConvertAmount(NULL, (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID,
  ShoppingCart_PiecesCost(NULL, OriginCountryCode, DestinationCountryCode, Mass, MomentOfPayment, IF(IsVolumeItem = 1, NumberOfUnits, NumberOfPackages))) //

CREATE FUNCTION GetTransportationCosts_BWS(OriginCountryCode VARCHAR(10), DestinationCountryCode VARCHAR(10), Mass DECIMAL(18,4), MomentOfPayment DATETIME,
  CurrencyID INT, CustomerID INT) RETURNS DECIMAL(18,4)
RETURN ConvertAmount(CustomerID, (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID,
  ShoppingCart_PriceDetailsCost('BWS', OriginCountryCode, DestinationCountryCode, Mass, MomentOfPayment)) //

CREATE FUNCTION GetTransportationCosts_GLD(OriginCountryCode VARCHAR(10), DestinationCountryCode VARCHAR(10), NumOfPalettes INT, Mass DECIMAL(18,4),
  MomentOfPayment DATETIME, CurrencyID INT, CustomerID INT) RETURNS DECIMAL(18,4)
RETURN ConvertAmount(CustomerID, (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID,
  ShoppingCart_PiecesCost('GLD', OriginCountryCode, DestinationCountryCode, Mass, MomentOfPayment, NumOfPalettes)) //

CREATE FUNCTION GetTransportationOrganisationByDestinationCountry(DestinationCountryCode VARCHAR(10)) RETURNS VARCHAR(100)
RETURN (SELECT o.Title FROM TransportationPriceDetails d
  JOIN TransportationPriceLists pl ON pl.PriceListID = d.PriceListID
  JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
  WHERE d.SendingTo = ShoppingCart_CountryID(DestinationCountryCode) AND pl.ValidFrom <= NOW() AND pl.ValidThru >= NOW()
  ORDER BY pl.PriceListID LIMIT 1) //

-- the DSV zone of a country for a shipment service type in a price list (NULL: none)
CREATE FUNCTION ShoppingCart_DSVZone(pPriceListID INT, pServiceType INT, pOrigin VARCHAR(10), pDestination VARCHAR(10)) RETURNS INT
RETURN (SELECT CASE WHEN pServiceType = 17 THEN z.ImportZone ELSE z.ExportZone END FROM TransportationZones z
  WHERE z.PriceListID = pPriceListID
    AND z.TransportationZoneTypeID = CASE pServiceType WHEN 13 THEN 3 WHEN 16 THEN 1 ELSE 2 END
    AND z.CountryRegionID = ShoppingCart_CountryID(CASE WHEN pServiceType = 17 THEN pOrigin ELSE pDestination END)
    AND (CASE WHEN pServiceType = 17 THEN z.ImportZone ELSE z.ExportZone END) IS NOT NULL
  LIMIT 1) //

-- DSV service: parcel up to 30 kg (no limit without the weight limit), export from Denmark, import eco to Denmark, else X trade
CREATE FUNCTION GetServiceType_DSV(OriginCountryCode VARCHAR(10), DestinationCountryCode VARCHAR(10), Mass DECIMAL(18,4), ApplyWeightLimit INT) RETURNS INT
BEGIN
  DECLARE vPriceListID INT;
  SELECT pl.PriceListID INTO vPriceListID FROM TransportationPriceLists pl
  JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
  WHERE o.Title = 'DSV' AND pl.ValidFrom <= NOW() AND pl.ValidThru >= NOW() ORDER BY pl.ValidFrom DESC LIMIT 1;
  IF vPriceListID IS NULL OR ShoppingCart_CountryID(OriginCountryCode) IS NULL OR ShoppingCart_CountryID(DestinationCountryCode) IS NULL THEN
    RETURN 0;
  END IF;
  IF OriginCountryCode = 'DK' AND (Mass <= 30 OR ApplyWeightLimit = 0) AND ShoppingCart_DSVZone(vPriceListID, 13, OriginCountryCode, DestinationCountryCode) IS NOT NULL THEN
    RETURN 13;
  END IF;
  IF OriginCountryCode = 'DK' AND ShoppingCart_DSVZone(vPriceListID, 15, OriginCountryCode, DestinationCountryCode) IS NOT NULL THEN
    RETURN 15;
  END IF;
  IF DestinationCountryCode = 'DK' AND ShoppingCart_DSVZone(vPriceListID, 17, OriginCountryCode, DestinationCountryCode) IS NOT NULL THEN
    RETURN 17;
  END IF;
  IF ShoppingCart_DSVZone(vPriceListID, 16, OriginCountryCode, DestinationCountryCode) IS NOT NULL THEN
    RETURN 16;
  END IF;
  RETURN 0;
END //

-- DSV rate of the smallest weight step that holds the mass; -1 no weight, -2 countries not served, -3 no price list, -5 no zone
CREATE FUNCTION GetTransportationCosts_DSV(OriginCountryCode VARCHAR(10), DestinationCountryCode VARCHAR(10), Mass DECIMAL(18,4), MomentOfPayment DATETIME,
  CurrencyID INT, ApplyWeightLimit INT, CustomerID INT) RETURNS DECIMAL(18,4)
BEGIN
  DECLARE vPriceListID, vServiceType, vZone, vCurrencyID INT;
  DECLARE vRate DECIMAL(18,4);
  IF Mass <= 0 THEN
    RETURN -1;
  END IF;
  SELECT pl.PriceListID INTO vPriceListID FROM TransportationPriceLists pl
  JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
  WHERE o.Title = 'DSV' AND pl.ValidFrom <= MomentOfPayment AND pl.ValidThru >= MomentOfPayment ORDER BY pl.ValidFrom DESC LIMIT 1;
  IF vPriceListID IS NULL THEN
    RETURN -3;
  END IF;
  SET vServiceType = GetServiceType_DSV(OriginCountryCode, DestinationCountryCode, Mass, ApplyWeightLimit);
  IF vServiceType = 0 THEN
    RETURN -2;
  END IF;
  SET vZone = ShoppingCart_DSVZone(vPriceListID, vServiceType, OriginCountryCode, DestinationCountryCode);
  IF vZone IS NULL THEN
    RETURN -5;
  END IF;
  SELECT r.Rate, r.CurrencyID INTO vRate, vCurrencyID FROM TransportationRates r
  WHERE r.PriceListID = vPriceListID AND r.ShipmentServiceTypeID = vServiceType AND r.Zone = vZone AND r.Mass >= Mass
  ORDER BY r.Mass LIMIT 1;
  IF vRate IS NULL THEN
    RETURN 0;
  END IF;
  RETURN ConvertAmount(CustomerID, vCurrencyID, CurrencyID, vRate);
END //

CREATE PROCEDURE GetTransportationOrganisations(OUT RETURN_VALUE INT)
BEGIN
  SELECT o.TransportationOrganisationID, o.Title FROM TransportationOrganisations o ORDER BY o.Title;
END //

CREATE PROCEDURE GetTransportationPriceLists(IN History BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT pl.PriceListID, pl.TransportationOrganisationID, o.Title, pl.ValidFrom, pl.ValidThru
  FROM TransportationPriceLists pl
  JOIN TransportationOrganisations o ON o.TransportationOrganisationID = pl.TransportationOrganisationID
  WHERE IFNULL(History, 0) = 1 OR pl.ValidThru >= NOW()
  ORDER BY o.Title, pl.ValidFrom;
END //

CREATE PROCEDURE GetTransportationRegions(OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CountryID AS CountryRegionID, c.Name AS CountryRegionName, c.Alpha2Code AS CountryRegionCode2 FROM Countries c ORDER BY c.Name;
END //

CREATE PROCEDURE GetTransportationShipmentTypes(OUT RETURN_VALUE INT)
BEGIN
  SELECT t.ShipmentTypeID, t.Title FROM TransportationShipmentTypes t ORDER BY t.ShipmentTypeID;
END //

CREATE PROCEDURE GetTransportationShipmentServiceTypes(OUT RETURN_VALUE INT)
BEGIN
  SELECT t.ShipmentServiceTypeID, t.Title FROM TransportationShipmentServiceTypes t ORDER BY t.ShipmentServiceTypeID;
END //

CREATE PROCEDURE GetTransportationPriceDetails(IN PriceListID INT, IN SendingFrom INT, IN SendingTo INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT d.PriceMatrixDetailID, d.ShipmentServiceTypeID, sst.Title AS ShipmentServiceType, d.ShipmentTypeID, IFNULL(st.Title, '') AS ShipmentType,
         d.CalculationType, d.SendingFrom, cf.Name AS SendingFromCountryName, d.SendingTo, ct.Name AS SendingToCountryName,
         d.ExtendedAreaSurcharge, d.Mass, d.Price
  FROM TransportationPriceDetails d
  LEFT JOIN TransportationShipmentServiceTypes sst ON sst.ShipmentServiceTypeID = d.ShipmentServiceTypeID
  LEFT JOIN TransportationShipmentTypes st ON st.ShipmentTypeID = d.ShipmentTypeID
  LEFT JOIN Countries cf ON cf.CountryID = d.SendingFrom
  LEFT JOIN Countries ct ON ct.CountryID = d.SendingTo
  WHERE d.PriceListID = PriceListID AND d.SendingFrom = SendingFrom AND d.SendingTo = SendingTo
  ORDER BY d.ShipmentServiceTypeID, d.CalculationType, d.Mass;
END //

CREATE PROCEDURE CreateTransportationPriceDetails(IN PriceListID INT, IN SendingFromCountryRegionId INT, IN SendingFromCountryRegionCode2 VARCHAR(10),
  IN SendingToCountryRegionId INT, IN SendingToCountryRegionCode2 VARCHAR(10), IN ShipmentServiceTypeID INT, IN ShipmentTypeID INT,
  IN CalculationType VARCHAR(20), IN Mass DECIMAL(18,4), IN Price DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vFrom INT DEFAULT IFNULL(SendingFromCountryRegionId, ShoppingCart_CountryID(SendingFromCountryRegionCode2));
  DECLARE vTo INT DEFAULT IFNULL(SendingToCountryRegionId, ShoppingCart_CountryID(SendingToCountryRegionCode2));
  SET RETURN_VALUE = 0;
  IF vFrom IS NOT NULL AND vTo IS NOT NULL AND EXISTS (SELECT 1 FROM TransportationPriceLists pl WHERE pl.PriceListID = PriceListID) THEN
    INSERT INTO TransportationPriceDetails (PriceListID, SendingFrom, SendingTo, ShipmentServiceTypeID, ShipmentTypeID, CalculationType, Mass, Price)
    VALUES (PriceListID, vFrom, vTo, ShipmentServiceTypeID, IFNULL(ShipmentTypeID, 0), CalculationType, Mass, IFNULL(Price, 0));
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE UpdateTransportationPriceDetails(IN TransportationDetailID INT, IN Price DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  UPDATE TransportationPriceDetails d SET d.Price = IFNULL(Price, 0) WHERE d.PriceMatrixDetailID = TransportationDetailID;
  SET RETURN_VALUE = ROW_COUNT() > 0;
END //

CREATE PROCEDURE DeleteTransportationPriceDetails(IN TransportationDetailID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM TransportationPriceDetails WHERE PriceMatrixDetailID = TransportationDetailID;
  SET RETURN_VALUE = ROW_COUNT() > 0;
END //

CREATE PROCEDURE CreateTransportationZone(IN PriceListID INT, IN TransportationZoneTypeID INT, IN CountryRegionId INT, IN CountryRegionCode2 VARCHAR(10),
  IN ExportZone INT, IN ImportZone INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCountryID INT DEFAULT IFNULL(CountryRegionId, ShoppingCart_CountryID(CountryRegionCode2));
  SET RETURN_VALUE = 0;
  IF vCountryID IS NOT NULL THEN
    INSERT INTO TransportationZones (PriceListID, TransportationZoneTypeID, CountryRegionID, ExportZone, ImportZone)
    VALUES (PriceListID, TransportationZoneTypeID, vCountryID, ExportZone, ImportZone);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE CreateTransportationRate(IN PriceListID INT, IN ShipmentServiceTypeID INT, IN Zone INT, IN Mass DECIMAL(18,4), IN Rate DECIMAL(18,4),
  IN CurrencyID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO TransportationRates (PriceListID, ShipmentServiceTypeID, Zone, Mass, Rate, CurrencyID)
  VALUES (PriceListID, ShipmentServiceTypeID, Zone, Mass, Rate, CurrencyID);
  SET RETURN_VALUE = 1;
END //

CREATE FUNCTION ShoppingCart_IsHubCountry(pCustomerID INT, pCountryID INT, pIsOrigin BOOLEAN) RETURNS BOOLEAN
RETURN EXISTS (SELECT 1 FROM TransportationHubCountries hc WHERE hc.CustomerID = pCustomerID AND hc.CountryID = pCountryID AND hc.isOrigin = pIsOrigin) //

CREATE PROCEDURE GetTransportationHubCountries(IN CustomerID INT, IN OnlySelectedCountries BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT h.TransportationHubAddress, h.TransportationHubCity, h.TransportationHubPostalCode, h.TransportationHubCountry,
         h.TransportationHubContactPerson, h.TransportationHubEmail, h.TransportationHubPhoneNumber, h.TransportationHubCompanyName,
         h.TransportationHubAverageCustomFeePercentage
  FROM (SELECT CustomerID AS CustomerID) x LEFT JOIN TransportationHubs h ON h.CustomerID = x.CustomerID;
  SELECT c.CountryID, c.Name AS CountryName, c.Alpha2Code, ShoppingCart_IsHubCountry(CustomerID, c.CountryID, 1) AS IsSelected
  FROM Countries c
  WHERE c.isTransportationOriginCountry = 1 AND (IFNULL(OnlySelectedCountries, 0) = 0 OR ShoppingCart_IsHubCountry(CustomerID, c.CountryID, 1))
  ORDER BY c.Name;
  SELECT c.CountryID, c.Name AS CountryName, c.Alpha2Code, ShoppingCart_IsHubCountry(CustomerID, c.CountryID, 0) AS IsSelected
  FROM Countries c
  WHERE c.isCountry = 1 AND (IFNULL(OnlySelectedCountries, 0) = 0 OR ShoppingCart_IsHubCountry(CustomerID, c.CountryID, 0))
  ORDER BY c.Name;
END //

CREATE PROCEDURE UpdateTransportationHubCountries(IN CustomerID INT, IN TransportationHubAddress VARCHAR(255), IN TransportationHubCity VARCHAR(100),
  IN TransportationHubPostalCode VARCHAR(50), IN TransportationHubCountry VARCHAR(10), IN TransportationHubContactPerson VARCHAR(255),
  IN TransportationHubEmail VARCHAR(255), IN TransportationHubPhoneNumber VARCHAR(100), IN TransportationHubCompanyName VARCHAR(255),
  IN TransportationHubAverageCustomFeePercentage DOUBLE, IN OriginCountries LONGTEXT, IN DestinationCountries LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  REPLACE INTO TransportationHubs (CustomerID, TransportationHubAddress, TransportationHubCity, TransportationHubPostalCode, TransportationHubCountry,
    TransportationHubContactPerson, TransportationHubEmail, TransportationHubPhoneNumber, TransportationHubCompanyName, TransportationHubAverageCustomFeePercentage)
  VALUES (CustomerID, TransportationHubAddress, TransportationHubCity, TransportationHubPostalCode, TransportationHubCountry,
    TransportationHubContactPerson, TransportationHubEmail, TransportationHubPhoneNumber, TransportationHubCompanyName, TransportationHubAverageCustomFeePercentage);
  DELETE FROM TransportationHubCountries WHERE TransportationHubCountries.CustomerID = CustomerID;
  INSERT IGNORE INTO TransportationHubCountries (CustomerID, CountryID, isOrigin)
  SELECT CustomerID, j.CountryID, 1 FROM JSON_TABLE(IFNULL(OriginCountries, '[]'), '$[*]' COLUMNS (CountryID INT PATH '$.CountryID')) j;
  INSERT IGNORE INTO TransportationHubCountries (CustomerID, CountryID, isOrigin)
  SELECT CustomerID, j.CountryID, 0 FROM JSON_TABLE(IFNULL(DestinationCountries, '[]'), '$[*]' COLUMNS (CountryID INT PATH '$.CountryID')) j;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetTransportationHandlingCostsForProduct(IN ProductID INT, IN Quantity INT, IN CurrencyID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: Quantity (the caller counts the cartons and units of the quantity itself)
  SELECT ConvertAmount(IFNULL(CustomerID, 1), (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID, h.CostPerCartonDKK) AS CostPerCarton,
         ConvertAmount(IFNULL(CustomerID, 1), (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID, h.CostPerUnitDKK) AS CostPerUnit,
         ConvertAmount(IFNULL(CustomerID, 1), (SELECT c.CurrencyID FROM Currencies c WHERE c.Code = 'DKK'), CurrencyID, h.MinimumCostDKK) AS MinimumCost,
         IFNULL(ShoppingCart_VAT(CustomerID), 0) AS VATPercentage
  FROM TransportationHandlingCosts h WHERE h.ValidFrom <= NOW() AND h.ValidTo >= NOW() LIMIT 1;
  SELECT p.PiecesPerUnit, p.isInternalStockProduct, p.FixedUnits, p.isTransportationHandlingCostFree, p.UnitsPerCarton
  FROM Products p WHERE p.ProductID = ProductID;
END //

-- a user's reward points: the points the user was created with and the balance of the active, unexpired points credited to (less
-- those spent by) the user; a user created with points or who has had points under a campaign is a child user
CREATE PROCEDURE GetRewaredPoints(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vInitial DECIMAL(18,4) DEFAULT IFNULL((SELECT u.RewardPoints FROM Users u WHERE u.UserID = UserId), 0);
  SELECT vInitial + IFNULL(SUM(IF(r.IsPointAdd, r.RewardPoints, -r.RewardPoints)), 0) AS RewaredPoints, vInitial > 0 OR COUNT(*) > 0 AS IsChildUser
  FROM Rewards r WHERE r.UserId = UserId AND r.IsActive = 1 AND (r.ExpiryDate IS NULL OR r.ExpiryDate >= NOW());
END //

CREATE PROCEDURE GetShippingMethod(OUT RETURN_VALUE INT)
BEGIN
  SELECT s.ShippingID, s.ShippingName, s.IsDeleted FROM ShippingMethods s ORDER BY s.ShippingID;
END //

CREATE FUNCTION ShoppingCart_Text(pObjectID INT, pObjectType VARCHAR(50), pLanguageCode VARCHAR(10), pPropertyName VARCHAR(50)) RETURNS LONGTEXT
RETURN (SELECT t.PropertyValue FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectID = pObjectID AND t.ObjectType = pObjectType AND t.PropertyName = pPropertyName
  ORDER BY l.Code = pLanguageCode DESC, l.IsDefault DESC LIMIT 1) //

CREATE FUNCTION ShoppingCart_IsUnitPalette(pProductUnitID INT) RETURNS BOOLEAN
RETURN IFNULL((SELECT u.isPalette FROM ProductUnits u WHERE u.ProductUnitID = pProductUnitID), 0) //

-- a JSON text value of a table-valued parameter: 'True'/'False' (or 1/0) as a boolean, a date in invariant or ISO form
CREATE FUNCTION ShoppingCart_Bool(pValue VARCHAR(10)) RETURNS BOOLEAN
RETURN IFNULL(pValue IN ('True', 'true', '1'), 0) //

CREATE FUNCTION ShoppingCart_Date(pValue VARCHAR(50)) RETURNS DATETIME
RETURN CASE WHEN pValue IS NULL THEN NULL WHEN pValue REGEXP '^[0-9]{1,2}/' THEN STR_TO_DATE(pValue, '%m/%d/%Y %H:%i:%s')
  ELSE CAST(REPLACE(pValue, 'T', ' ') AS DATETIME) END //

-- the VAT percentage now in force in the customer's country
CREATE FUNCTION ShoppingCart_VAT(pCustomerID INT) RETURNS DOUBLE
RETURN (SELECT v.Percentage FROM VATRates v JOIN Customers c ON c.Country = v.CountryAlpha2Code
  WHERE c.CustomerID = pCustomerID AND v.ValidFrom <= NOW() AND v.ValidTo > NOW() LIMIT 1) //

CREATE FUNCTION ShoppingCart_TreatDeliveryWeeksAsDays(pCustomerID INT) RETURNS BOOLEAN
RETURN IFNULL((SELECT c.TreatDeliveryWeeksAsDaysForISPs FROM Customers c WHERE c.CustomerID = pCustomerID), 0) //

-- the cart of a user (else of a browser) on a web shop
CREATE FUNCTION ShoppingCart_CartID(pCustomerID INT, pUserID INT, pUserBrowserID VARCHAR(100)) RETURNS INT
RETURN (SELECT sc.ShoppingCartID FROM ShoppingCarts sc WHERE sc.CustomerID = pCustomerID
  AND ((pUserID IS NOT NULL AND sc.UserID = pUserID) OR (pUserID IS NULL AND pUserBrowserID IS NOT NULL AND sc.UserBrowserID = pUserBrowserID))
  ORDER BY sc.ShoppingCartID LIMIT 1) //

-- the quantity ordered so far on a production line
CREATE FUNCTION ShoppingCart_LineQuantity(pProductionLineID INT) RETURNS INT
RETURN CASE WHEN pProductionLineID IS NOT NULL THEN
  IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pProductionLineID AND oi.isDeleted = 0), 0) END //

-- the items of a cart with what the cart shows of their products, in the result sets GetShoppingCartItems, UpdateShoppingCartItems
-- and DeleteShoppingCartItems hand back
CREATE PROCEDURE ShoppingCart_SelectItems(IN pShoppingCartID INT, IN pLanguageCode VARCHAR(10), IN pCustomerID INT, IN pCurrencyID INT,
  IN pShoppingCartItemID INT, IN pShoppingCartItemIDs LONGTEXT, IN pOnlyValidCheckedVisible BOOLEAN, IN pOnlyVisible BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Selected;
  CREATE TEMPORARY TABLE ShoppingCart_Selected (ShoppingCartItemID INT PRIMARY KEY, ProductID INT);
  INSERT INTO ShoppingCart_Selected
  SELECT i.ShoppingCartItemID, i.ProductID FROM ShoppingCartItems i
  WHERE i.ShoppingCartID = pShoppingCartID AND i.isDeleted = 0
    AND (pShoppingCartItemID IS NULL OR i.ShoppingCartItemID = pShoppingCartItemID)
    AND (pShoppingCartItemIDs IS NULL OR i.ShoppingCartItemID IN (SELECT j.ID FROM JSON_TABLE(pShoppingCartItemIDs, '$[*]' COLUMNS (ID INT PATH '$.ShoppingCartItemID')) j))
    AND (IFNULL(pOnlyVisible, 0) = 0 OR i.isVisible = 1)
    AND (IFNULL(pOnlyValidCheckedVisible, 0) = 0 OR (i.isVisible = 1 AND i.isChecked = 1));

  SELECT i.ShoppingCartItemID, i.ProductID, p.SupplierID, p.ParentProductID, p.StockParentProductID, p.ProductBatchID, i.ProductionLineID,
         i.DeliveryDate, i.OrderedQuantity, i.ProductColorID, i.isExpressOrder, i.isSampleWithoutLogo, i.isSampleWithLogo, i.isProceedWithoutLogo,
         i.Comment, i.isChecked, i.isJoinOrder, i.isInitialStepCompleted, i.isDeliveryTimeCompleted, i.isColorStepCompleted, i.isSizesStepCompleted,
         i.isAdditionalCostsStepCompleted, i.isProductPropertiesStepCompleted, i.isLogosStepCompleted,
         p.ProductIdManual, IFNULL(ProductText(p.ProductID, 'Products', pLanguageCode, 'ProductName', pCustomerID), ShoppingCart_Text(p.ProductID, 'Products', pLanguageCode, 'ProductName')) AS ProductName,
         ShoppingCart_Text(p.ProductUnitID, 'ProductUnits', pLanguageCode, 'ProductUnitName') AS ProductUnitName, IFNULL(p.ImageName, '') AS ImageName,
         p.StockBalance, pc.ColorCode AS ProductColorCode, ShoppingCart_Text(i.ProductColorID, 'ProductColors', pLanguageCode, 'ProductColorName') AS ProductColorName,
         p.isInternalStockProduct, IFNULL(p.MinimumOrder, 1) AS MinimumOrder, IFNULL(p.DeliveryWeeksFrom, 0) AS DeliveryWeeksFrom,
         IFNULL(p.DeliveryWeeksTo, 0) AS DeliveryWeeksTo, p.PiecesPerUnit, p.FixedUnits, p.UnitsPerCarton, p.SampleWithoutLogoDeliveryDays,
         p.SampleWithLogoDeliveryDays, ShoppingCart_LineQuantity(i.ProductionLineID) AS ProductionLineOrderedQuantity, ShoppingCart_VAT(pCustomerID) AS VATPercentage,
         (p.isDeleted = 1 OR cp.ProductID IS NULL) AS isProductDeleted, IFNULL(pl.ProductionDate < NOW(), 0) AS isExpired, i.isDeliveryDateCorrected, i.isDisabled, i.RelatedItemID, i.isVisible,
         ShoppingCart_TreatDeliveryWeeksAsDays(pCustomerID) AS TreatDeliveryWeeksAsDaysForISPs
  FROM ShoppingCart_Selected s
  JOIN ShoppingCartItems i ON i.ShoppingCartItemID = s.ShoppingCartItemID
  JOIN Products p ON p.ProductID = i.ProductID
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = pCustomerID AND cp.isApproved = 1
  LEFT JOIN ProductColors pc ON pc.ProductColorID = i.ProductColorID
  LEFT JOIN ProductionLines pl ON pl.ProductionLineID = i.ProductionLineID
  ORDER BY i.ShoppingCartItemID;

  SELECT l.ShoppingCartItemID, l.ShoppingCartItemLogoID, l.PrintPriceID, l.NumberOfColors, l.LogoTypeID,
         ShoppingCart_Text(l.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeName') AS LogoTypeName,
         ShoppingCart_Text(l.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeDescription') AS PrintPriceDescription,
         l.LogoPositionID, ShoppingCart_Text(l.LogoPositionID, 'LogoPositions', pLanguageCode, 'LogoPositionDescription') AS LogoPositionDescription,
         l.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription, l.FileName, l.LogoPositionComment, l.Comment, l.isEmailLogoLater
  FROM ShoppingCart_Selected s JOIN ShoppingCartItemLogos l ON l.ShoppingCartItemID = s.ShoppingCartItemID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = l.LogoMaxAreaID
  ORDER BY l.ShoppingCartItemLogoID;
  SELECT l.ShoppingCartItemID, c.ShoppingCartItemLogoID, c.Color
  FROM ShoppingCart_Selected s JOIN ShoppingCartItemLogos l ON l.ShoppingCartItemID = s.ShoppingCartItemID
  JOIN ShoppingCartItemLogoColors c ON c.ShoppingCartItemLogoID = l.ShoppingCartItemLogoID;

  -- each item's price tier: of its product (or the parent's) for its quantity, of its production line for the line's quantity and its own
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_ItemPrices;
  CREATE TEMPORARY TABLE ShoppingCart_ItemPrices AS
  SELECT s.ShoppingCartItemID, s.ProductID, IFNULL(p.ParentProductID, p.ProductID) AS PriceProductID, p.SupplierID, pp.CurrencyID AS FromCurrencyID,
         i.ProductionLineID,
         (SELECT pr.ProductPriceID FROM ProductPrices pr WHERE pr.ProductID = IFNULL(p.ParentProductID, p.ProductID)
          AND i.OrderedQuantity BETWEEN pr.MinimumQuantity AND pr.MaximumQuantity ORDER BY pr.MinimumQuantity LIMIT 1) AS ProductPriceID,
         (SELECT lp.ProductionLinePriceID FROM ProductionLinePrices lp WHERE lp.ProductionLineID = i.ProductionLineID
          AND ShoppingCart_LineQuantity(i.ProductionLineID) + i.OrderedQuantity BETWEEN lp.MinimumQuantity AND lp.MaximumQuantity
          ORDER BY lp.MinimumQuantity LIMIT 1) AS ProductionLinePriceID
  FROM ShoppingCart_Selected s JOIN ShoppingCartItems i ON i.ShoppingCartItemID = s.ShoppingCartItemID
  JOIN Products p ON p.ProductID = s.ProductID JOIN Products pp ON pp.ProductID = IFNULL(p.ParentProductID, p.ProductID);
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_ItemProducts;
  CREATE TEMPORARY TABLE ShoppingCart_ItemProducts AS
  SELECT DISTINCT ip.ProductID, ip.PriceProductID, p.ProductBatchID FROM ShoppingCart_ItemPrices ip JOIN Products p ON p.ProductID = ip.ProductID;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Batches;
  CREATE TEMPORARY TABLE ShoppingCart_Batches AS
  SELECT b.ProductBatchID, b.ProductID, b.ProductIdManual, b.SupplierID, IFNULL(b.ImageName, '') AS ImageName, b.StockBalance
  FROM Products b WHERE b.isDeleted = 0 AND b.ProductBatchID IN (SELECT x.ProductBatchID FROM ShoppingCart_ItemProducts x);

  -- the product's additional costs and their options, each priced (with fees) at the item's tier, selected where the item chose it
  SELECT ip.ShoppingCartItemID, ac.ProductAdditionalCostID,
         ShoppingCart_Text(ac.ProductAdditionalCostID, 'ProductAdditionalCosts', pLanguageCode, 'AdditionalCostName') AS ProductAdditionalCostName,
         ac.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
         ShoppingCart_Text(ac.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', pLanguageCode, 'ProductAdditionalCostTypeName') AS ProductAdditionalCostTypeName,
         ac.isOptional, EXISTS (SELECT 1 FROM ShoppingCartItemAdditionalCosts c WHERE c.ShoppingCartItemID = ip.ShoppingCartItemID
           AND c.ProductAdditionalCostID = ac.ProductAdditionalCostID) AS isSelected,
         CASE WHEN pr.ProductPriceID IS NOT NULL THEN ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition,
           ConvertAmount(pCustomerID, ac.CurrencyID, pCurrencyID, ac.Price)) END AS CostPriceWithFees
  FROM ShoppingCart_ItemPrices ip JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = ip.ProductID
  LEFT JOIN ProductPrices pr ON pr.ProductPriceID = ip.ProductPriceID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = ac.ProductAdditionalCostTypeID;
  SELECT ip.ShoppingCartItemID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID,
         ShoppingCart_Text(o.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', pLanguageCode, 'AdditionalCostOptionName') AS ProductAdditionalCostOptionName,
         EXISTS (SELECT 1 FROM ShoppingCartItemAdditionalCosts c WHERE c.ShoppingCartItemID = ip.ShoppingCartItemID
           AND c.ProductAdditionalCostOptionID = o.ProductAdditionalCostOptionID) AS isSelected,
         CASE WHEN pr.ProductPriceID IS NOT NULL THEN ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition,
           ConvertAmount(pCustomerID, ac.CurrencyID, pCurrencyID, aco.Price)) END AS CostOptionPriceWithFees
  FROM ShoppingCart_ItemPrices ip JOIN Products_ProductAdditionalCostOptions aco ON aco.ProductID = ip.ProductID
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = ip.ProductID AND ac.ProductAdditionalCostID = o.ProductAdditionalCostID
  LEFT JOIN ProductPrices pr ON pr.ProductPriceID = ip.ProductPriceID;
  SELECT ip.ShoppingCartItemID, ac.ProductAdditionalCostID,
         ShoppingCart_Text(ac.ProductAdditionalCostID, 'ProductAdditionalCosts', pLanguageCode, 'AdditionalCostName') AS ProductAdditionalCostName,
         ac.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
         ShoppingCart_Text(ac.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', pLanguageCode, 'ProductAdditionalCostTypeName') AS ProductAdditionalCostTypeName,
         ac.isOptional, EXISTS (SELECT 1 FROM ShoppingCartItemAdditionalCosts c WHERE c.ShoppingCartItemID = ip.ShoppingCartItemID
           AND c.ProductAdditionalCostID = ac.ProductAdditionalCostID) AS isSelected,
         CASE WHEN lp.ProductionLinePriceID IS NOT NULL THEN ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition,
           ConvertAmount(pCustomerID, ac.CurrencyID, pCurrencyID, ac.Price)) END AS CostPriceWithFees
  FROM ShoppingCart_ItemPrices ip JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = ip.ProductID
  LEFT JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = ip.ProductionLinePriceID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = ac.ProductAdditionalCostTypeID
  WHERE ip.ProductionLineID IS NOT NULL;
  SELECT ip.ShoppingCartItemID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID,
         ShoppingCart_Text(o.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', pLanguageCode, 'AdditionalCostOptionName') AS ProductAdditionalCostOptionName,
         EXISTS (SELECT 1 FROM ShoppingCartItemAdditionalCosts c WHERE c.ShoppingCartItemID = ip.ShoppingCartItemID
           AND c.ProductAdditionalCostOptionID = o.ProductAdditionalCostOptionID) AS isSelected,
         CASE WHEN lp.ProductionLinePriceID IS NOT NULL THEN ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition,
           ConvertAmount(pCustomerID, ac.CurrencyID, pCurrencyID, aco.Price)) END AS CostOptionPriceWithFees
  FROM ShoppingCart_ItemPrices ip JOIN Products_ProductAdditionalCostOptions aco ON aco.ProductID = ip.ProductID
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = ip.ProductID AND ac.ProductAdditionalCostID = o.ProductAdditionalCostID
  LEFT JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = ip.ProductionLinePriceID
  WHERE ip.ProductionLineID IS NOT NULL;

  -- the product's properties and options (selected where the item chose them), the sizes the item ordered
  SELECT DISTINCT s.ShoppingCartItemID, o.ProductPropertyID,
         ShoppingCart_Text(o.ProductPropertyID, 'ProductProperties', pLanguageCode, 'PropertyName') AS ProductPropertyName
  FROM ShoppingCart_Selected s JOIN Products_ProductOptions ppo ON ppo.ProductID = s.ProductID JOIN ProductOptions o ON o.ProductOptionID = ppo.ProductOptionID;
  SELECT s.ShoppingCartItemID, o.ProductPropertyID, ppo.ProductOptionID,
         ShoppingCart_Text(ppo.ProductOptionID, 'ProductOptions', pLanguageCode, 'ProductOptionName') AS ProductOptionName, ppo.MOQ,
         EXISTS (SELECT 1 FROM ShoppingCartItemProductProperties x WHERE x.ShoppingCartItemID = s.ShoppingCartItemID AND x.ProductOptionID = ppo.ProductOptionID) AS isSelected
  FROM ShoppingCart_Selected s JOIN Products_ProductOptions ppo ON ppo.ProductID = s.ProductID JOIN ProductOptions o ON o.ProductOptionID = ppo.ProductOptionID;
  SELECT z.ShoppingCartItemID, z.ProductSizeID, z.ProductID, z.OrderedQuantity, z.SelectedDeliveryDate, IFNULL(pz.MOQ, 0) AS MOQ,
         ShoppingCart_Text(z.ProductSizeID, 'ProductSizes', pLanguageCode, 'ProductSizeName') AS ProductSizeName
  FROM ShoppingCart_Selected s JOIN ShoppingCartItemProductSizes z ON z.ShoppingCartItemID = s.ShoppingCartItemID
  LEFT JOIN Products_ProductSizes pz ON pz.ProductID = z.ProductID AND pz.ProductSizeID = z.ProductSizeID;

  -- the sizes and colours of the products, and of the products of their batches with their future stocks
  SELECT pz.ProductID, pz.ProductSizeID, pz.MOQ, ShoppingCart_Text(pz.ProductSizeID, 'ProductSizes', pLanguageCode, 'ProductSizeName') AS ProductSizeName
  FROM ShoppingCart_ItemProducts x JOIN Products_ProductSizes pz ON pz.ProductID = x.ProductID;
  SELECT ppc.ProductID, ppc.ProductColorID, pc.ColorCode, ppc.MOQ, ShoppingCart_Text(ppc.ProductColorID, 'ProductColors', pLanguageCode, 'ProductColorName') AS ProductColorName,
         pc.SupplierID, su.Name AS SupplierName, pc.ParentColorID
  FROM ShoppingCart_ItemProducts x JOIN Products_ProductColors ppc ON ppc.ProductID = x.ProductID
  JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID LEFT JOIN Suppliers su ON su.SupplierID = pc.SupplierID;
  SELECT b.ProductBatchID, b.ProductID, b.ProductIdManual, b.SupplierID, b.ImageName, ppc.ProductColorID, ppc.MOQ,
         ShoppingCart_Text(ppc.ProductColorID, 'ProductColors', pLanguageCode, 'ProductColorName') AS ColorName, pc.ColorCode, b.StockBalance AS TotalStockBalance, pc.ParentColorID
  FROM ShoppingCart_Batches b JOIN Products_ProductColors ppc ON ppc.ProductID = b.ProductID JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID;
  SELECT b.ProductBatchID, ppc.ProductColorID, fs.ProductID, fs.FutureStockID, fs.Value, fs.Date,
         ShoppingCart_Text(fs.FutureStockID, 'ProductFutureStocks', pLanguageCode, 'FutureStockName') AS FutureStockName
  FROM ShoppingCart_Batches b JOIN Products_ProductColors ppc ON ppc.ProductID = b.ProductID JOIN ProductFutureStocks fs ON fs.ProductID = b.ProductID;
  SELECT b.ProductBatchID, ppc.ProductColorID, b.ProductID, b.ProductIdManual, b.SupplierID, b.ImageName, ppz.ProductSizeID, ppz.MOQ, b.StockBalance,
         ShoppingCart_Text(ppz.ProductSizeID, 'ProductSizes', pLanguageCode, 'ProductSizeName') AS SizeName
  FROM ShoppingCart_Batches b JOIN Products_ProductColors ppc ON ppc.ProductID = b.ProductID JOIN Products_ProductSizes ppz ON ppz.ProductID = b.ProductID;
  SELECT b.ProductBatchID, b.ProductID, b.ProductIdManual, b.SupplierID, b.ImageName, ppz.ProductSizeID, ppz.MOQ, b.StockBalance AS TotalStockBalance,
         ShoppingCart_Text(ppz.ProductSizeID, 'ProductSizes', pLanguageCode, 'ProductSizeName') AS SizeName
  FROM ShoppingCart_Batches b JOIN Products_ProductSizes ppz ON ppz.ProductID = b.ProductID;
  SELECT b.ProductBatchID, ppz.ProductSizeID, fs.ProductID, fs.FutureStockID, fs.Value, fs.Date,
         ShoppingCart_Text(fs.FutureStockID, 'ProductFutureStocks', pLanguageCode, 'FutureStockName') AS FutureStockName
  FROM ShoppingCart_Batches b JOIN Products_ProductSizes ppz ON ppz.ProductID = b.ProductID JOIN ProductFutureStocks fs ON fs.ProductID = b.ProductID;
  SELECT fs.ProductID, fs.FutureStockID, fs.Value, fs.Date, ShoppingCart_Text(fs.FutureStockID, 'ProductFutureStocks', pLanguageCode, 'FutureStockName') AS FutureStockName
  FROM ShoppingCart_ItemProducts x JOIN ProductFutureStocks fs ON fs.ProductID = x.ProductID ORDER BY fs.Date;

  -- the logo positions, max areas and types the product's print prices offer (the widest area at a position gives its size)
  SELECT x.ProductID, ppp.LogoPositionID, MAX(ma.Width) AS LogoWidth, MAX(ma.Height) AS LogoHeight, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault,
         ShoppingCart_Text(ppp.LogoPositionID, 'LogoPositions', pLanguageCode, 'LogoPositionDescription') AS LogoPositionDescription
  FROM ShoppingCart_ItemProducts x JOIN ProductPrices pr ON pr.ProductID = x.PriceProductID JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE ppp.LogoPositionID IS NOT NULL GROUP BY x.ProductID, ppp.LogoPositionID;
  SELECT x.ProductID, ppp.LogoMaxAreaID, MAX(ma.Width) AS Width, MAX(ma.Height) AS Height, MAX(ma.Surface) AS Surface, MAX(ma.Diameter) AS Diameter,
         CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault, MAX(ma.Description) AS LogoMaxAreaDescription
  FROM ShoppingCart_ItemProducts x JOIN ProductPrices pr ON pr.ProductID = x.PriceProductID JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE ppp.LogoMaxAreaID IS NOT NULL GROUP BY x.ProductID, ppp.LogoMaxAreaID;
  SELECT x.ProductID, ppp.LogoTypeID, IFNULL(ShoppingCart_Text(ppp.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeName'), MAX(lt.Code)) AS LogoTypeName,
         ShoppingCart_Text(ppp.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeDescription') AS LogoTypeDescription, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault
  FROM ShoppingCart_ItemProducts x JOIN ProductPrices pr ON pr.ProductID = x.PriceProductID JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  GROUP BY x.ProductID, ppp.LogoTypeID;

  SELECT x.ProductID, pp.ProductPriceID, pp.MinimumQuantity, pp.MaximumQuantity,
         ConvertAmount(pCustomerID, p.CurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, p.SupplierID, pp.ProductPriceID, pp.ProductPricePosition, pp.Price)) AS Price,
         pp.isFixedPrice
  FROM ShoppingCart_ItemProducts x JOIN ProductPrices pp ON pp.ProductID = x.PriceProductID JOIN Products p ON p.ProductID = pp.ProductID
  ORDER BY x.ProductID, pp.MinimumQuantity;
  SELECT lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
         ConvertAmount(pCustomerID, p.CurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price,
         lp.isFixedPrice
  FROM (SELECT DISTINCT ip.ProductionLineID, ip.ProductID FROM ShoppingCart_ItemPrices ip) x
  JOIN ProductionLinePrices lp ON lp.ProductionLineID = x.ProductionLineID JOIN Products p ON p.ProductID = x.ProductID
  ORDER BY lp.ProductionLineID, lp.MinimumQuantity;

  -- each item's print prices: its product's (or the parent's) on every tier, its production line's
  SELECT ip.ShoppingCartItemID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity, ppp.ProductPrintPriceID, ppp.LogoTypeID,
         IFNULL(ShoppingCart_Text(ppp.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeName'), lt.Code) AS LogoTypeName, ppp.NumberOfColors, ppp.LogoPositionID,
         ShoppingCart_Text(ppp.LogoPositionID, 'LogoPositions', pLanguageCode, 'LogoPositionDescription') AS LogoPositionDescription,
         ppp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ScreenChargesCost)) AS ScreenChargesCost,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.SetupCost)) AS SetupCost,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.HandlingCost)) AS HandlingCost, ht.ProductAdditionalCostTypeID AS HandlingCostTypeID,
         ppp.HandlingCostType AS HandlingCostTypeCode,
         ShoppingCart_Text(ht.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', pLanguageCode, 'ProductAdditionalCostTypeName') AS HandlingCostTypeName,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ToolCost)) AS ToolCost, ppp.IsDefault AS isDefault, ppp.isFixedLogo
  FROM ShoppingCart_ItemPrices ip JOIN ProductPrices pr ON pr.ProductID = ip.PriceProductID JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  LEFT JOIN ProductAdditionalCostTypes ht ON ht.Code = ppp.HandlingCostType;
  SELECT ip.ShoppingCartItemID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity, lpp.ProductionLinePrintPriceID AS ProductPrintPriceID, lpp.LogoTypeID,
         IFNULL(ShoppingCart_Text(lpp.LogoTypeID, 'LogoTypes', pLanguageCode, 'LogoTypeName'), lt.Code) AS LogoTypeName, lpp.NumberOfColors, lpp.LogoPositionID,
         ShoppingCart_Text(lpp.LogoPositionID, 'LogoPositions', pLanguageCode, 'LogoPositionDescription') AS LogoPositionDescription,
         lpp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition, lpp.ScreenChargesCost)) AS ScreenChargesCost,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition, lpp.SetupCost)) AS SetupCost,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition, lpp.HandlingCost)) AS HandlingCost, lpp.HandlingCostTypeID, t.Code AS HandlingCostTypeCode,
         ShoppingCart_Text(lpp.HandlingCostTypeID, 'ProductAdditionalCostTypes', pLanguageCode, 'ProductAdditionalCostTypeName') AS HandlingCostTypeName,
         ConvertAmount(pCustomerID, ip.FromCurrencyID, pCurrencyID, ShoppingCart_WithFees(pCustomerID, ip.SupplierID, NULL, lp.ProductPricePosition, lpp.ToolCost)) AS ToolCost, lpp.IsDefault AS isDefault, lpp.isFixedLogo
  FROM ShoppingCart_ItemPrices ip JOIN ProductionLinePrices lp ON lp.ProductionLineID = ip.ProductionLineID
  JOIN ProductionLinePrintPrices lpp ON lpp.ProductionLinePriceID = lp.ProductionLinePriceID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = lpp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = lpp.LogoMaxAreaID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = lpp.HandlingCostTypeID;
  SELECT s.ShoppingCartItemID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM ShoppingCart_Selected s JOIN CustomerProductFixedLogos f ON f.ProductID = s.ProductID WHERE f.CustomerID = pCustomerID;

  SELECT im.ProductImageID, im.ProductID, im.ImageName, im.LargeImageName, im.Position, im.LogoPositionID, im.ProductColorID, im.ShowInProductDetails,
         ShoppingCart_Text(im.ProductImageID, 'ProductImages', pLanguageCode, 'ImageAlternativeText') AS ImageAlternativeText
  FROM ShoppingCart_ItemProducts x JOIN ProductImages im ON im.ProductID = x.ProductID ORDER BY im.Position;
  SELECT b.ProductBatchID, im.ProductImageID, im.ProductID, b.ProductIdManual, b.SupplierID, im.ImageName, im.LargeImageName, im.Position, im.LogoPositionID,
         im.ProductColorID, im.ShowInProductDetails, ShoppingCart_Text(im.ProductImageID, 'ProductImages', pLanguageCode, 'ImageAlternativeText') AS ImageAlternativeText
  FROM ShoppingCart_Batches b JOIN ProductImages im ON im.ProductID = b.ProductID ORDER BY im.Position;
END //

CREATE PROCEDURE GetShoppingCartItems(IN LanguageCode VARCHAR(10), IN UserID INT, IN UserBrowserID VARCHAR(100), IN CustomerID INT, IN CurrencyID INT,
  IN ShoppingCartItemID INT, IN ReturnOnlyValidCheckedVisibleCompleteItems BOOLEAN, IN ReturnOnlyVisibleItems BOOLEAN, IN ShoppingCartItemIDs LONGTEXT,
  OUT ShoppingCartID INT, OUT RETURN_VALUE INT)
BEGIN
  SET ShoppingCartID = ShoppingCart_CartID(CustomerID, UserID, UserBrowserID);
  IF ShoppingCartID IS NOT NULL THEN
    CALL ShoppingCart_SelectItems(ShoppingCartID, LanguageCode, CustomerID, CurrencyID, ShoppingCartItemID, ShoppingCartItemIDs,
      ReturnOnlyValidCheckedVisibleCompleteItems, ReturnOnlyVisibleItems, RETURN_VALUE);
  END IF;
  SET RETURN_VALUE = 0;
END //

-- adds the items without an ID to the cart (made on first use) and updates the others; each item's logos, additional costs,
-- properties and sizes are replaced by those sent; hands back the cart's items
CREATE PROCEDURE UpdateShoppingCartItems(IN LanguageCode VARCHAR(10), IN UserID INT, IN UserBrowserID VARCHAR(100), IN CustomerID INT, IN CurrencyID INT,
  IN ShoppingCartItemIDForGET INT, IN ShoppingCartItems LONGTEXT, IN ShoppingCartItemLogos LONGTEXT, IN ShoppingCartItemLogoColors LONGTEXT,
  IN ShoppingCartItemAdditionalCosts LONGTEXT, IN ShoppingCartItemProductProperties LONGTEXT, IN ShoppingCartItemProductSizes LONGTEXT,
  OUT ShoppingCartIDForGet INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vUserID INT DEFAULT UserID;
  DECLARE vUserBrowserID VARCHAR(100) DEFAULT UserBrowserID;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Items;
  CREATE TEMPORARY TABLE ShoppingCart_Items AS
  SELECT * FROM JSON_TABLE(IFNULL(ShoppingCartItems, '[]'), '$[*]' COLUMNS (
    UserID INT PATH '$.UserID', UserBrowserID VARCHAR(100) PATH '$.UserBrowserID', ShoppingCartItemID INT PATH '$.ShoppingCartItemID',
    ProductID INT PATH '$.ProductID', ProductionLineID INT PATH '$.ProductionLineID', DeliveryDate VARCHAR(50) PATH '$.DeliveryDate',
    OrderedQuantity INT PATH '$.OrderedQuantity', ProductColorID INT PATH '$.ProductColorID', isExpressOrder VARCHAR(10) PATH '$.isExpressOrder',
    isSampleWithoutLogo VARCHAR(10) PATH '$.isSampleWithoutLogo', isSampleWithLogo VARCHAR(10) PATH '$.isSampleWithLogo',
    isProceedWithoutLogo VARCHAR(10) PATH '$.isProceedWithoutLogo', Comment LONGTEXT PATH '$.Comment', isChecked VARCHAR(10) PATH '$.isChecked',
    isInitialStepCompleted VARCHAR(10) PATH '$.isInitialStepCompleted', isDeliveryTimeCompleted VARCHAR(10) PATH '$.isDeliveryTimeCompleted',
    isColorStepCompleted VARCHAR(10) PATH '$.isColorStepCompleted', isSizesStepCompleted VARCHAR(10) PATH '$.isSizesStepCompleted',
    isAdditionalCostsStepCompleted VARCHAR(10) PATH '$.isAdditionalCostsStepCompleted',
    isProductPropertiesStepCompleted VARCHAR(10) PATH '$.isProductPropertiesStepCompleted', isLogosStepCompleted VARCHAR(10) PATH '$.isLogosStepCompleted',
    isDeliveryDateCorrected VARCHAR(10) PATH '$.isDeliveryDateCorrected', isJoinOrder VARCHAR(10) PATH '$.isJoinOrder',
    isDisabled VARCHAR(10) PATH '$.isDisabled', RelatedItemID INT PATH '$.RelatedItemID', ItemGUID VARCHAR(100) PATH '$.ItemGUID',
    isVisible VARCHAR(10) PATH '$.isVisible', UID VARCHAR(36) PATH '$.UID')) j;

  IF vUserID IS NULL AND vUserBrowserID IS NULL THEN
    SELECT j.UserID, j.UserBrowserID INTO vUserID, vUserBrowserID FROM ShoppingCart_Items j WHERE j.UserID IS NOT NULL OR j.UserBrowserID IS NOT NULL LIMIT 1;
  END IF;
  SET ShoppingCartIDForGet = ShoppingCart_CartID(CustomerID, vUserID, vUserBrowserID);
  IF ShoppingCartIDForGet IS NULL THEN
    SELECT i.ShoppingCartID INTO ShoppingCartIDForGet FROM ShoppingCartItems i JOIN ShoppingCart_Items j ON j.ShoppingCartItemID = i.ShoppingCartItemID LIMIT 1;
  END IF;
  IF ShoppingCartIDForGet IS NULL AND CustomerID IS NOT NULL AND (vUserID IS NOT NULL OR vUserBrowserID IS NOT NULL) THEN
    INSERT INTO ShoppingCarts (CustomerID, UserID, UserBrowserID) VALUES (CustomerID, vUserID, vUserBrowserID);
    SET ShoppingCartIDForGet = LAST_INSERT_ID();
  END IF;

  IF ShoppingCartIDForGet IS NOT NULL THEN
    UPDATE ShoppingCartItems i JOIN ShoppingCart_Items j ON j.ShoppingCartItemID = i.ShoppingCartItemID
    SET i.ProductID = IFNULL(j.ProductID, i.ProductID), i.ProductionLineID = j.ProductionLineID,
        i.DeliveryDate = IFNULL(ShoppingCart_Date(j.DeliveryDate), i.DeliveryDate), i.OrderedQuantity = IFNULL(j.OrderedQuantity, i.OrderedQuantity),
        i.ProductColorID = j.ProductColorID, i.isExpressOrder = ShoppingCart_Bool(j.isExpressOrder),
        i.isSampleWithoutLogo = ShoppingCart_Bool(j.isSampleWithoutLogo), i.isSampleWithLogo = ShoppingCart_Bool(j.isSampleWithLogo),
        i.isProceedWithoutLogo = ShoppingCart_Bool(j.isProceedWithoutLogo), i.Comment = j.Comment,
        i.isChecked = IFNULL(ShoppingCart_Bool(j.isChecked) OR j.isChecked IS NULL, 1),
        i.isInitialStepCompleted = ShoppingCart_Bool(j.isInitialStepCompleted), i.isDeliveryTimeCompleted = ShoppingCart_Bool(j.isDeliveryTimeCompleted),
        i.isColorStepCompleted = ShoppingCart_Bool(j.isColorStepCompleted), i.isSizesStepCompleted = ShoppingCart_Bool(j.isSizesStepCompleted),
        i.isAdditionalCostsStepCompleted = ShoppingCart_Bool(j.isAdditionalCostsStepCompleted),
        i.isProductPropertiesStepCompleted = ShoppingCart_Bool(j.isProductPropertiesStepCompleted),
        i.isLogosStepCompleted = ShoppingCart_Bool(j.isLogosStepCompleted), i.isDeliveryDateCorrected = ShoppingCart_Bool(j.isDeliveryDateCorrected),
        i.isJoinOrder = ShoppingCart_Bool(j.isJoinOrder), i.isDisabled = ShoppingCart_Bool(j.isDisabled), i.RelatedItemID = j.RelatedItemID,
        i.ItemGUID = IFNULL(j.ItemGUID, i.ItemGUID), i.isVisible = (ShoppingCart_Bool(j.isVisible) OR j.isVisible IS NULL),
        i.LastUID = j.UID, i.LastUpdateDate = NOW()
    WHERE i.ShoppingCartID = ShoppingCartIDForGet;

    INSERT INTO ShoppingCartItems (ShoppingCartID, ProductID, ProductionLineID, DeliveryDate, OrderedQuantity, ProductColorID, isExpressOrder,
      isSampleWithoutLogo, isSampleWithLogo, isProceedWithoutLogo, Comment, isChecked, isInitialStepCompleted, isDeliveryTimeCompleted,
      isColorStepCompleted, isSizesStepCompleted, isAdditionalCostsStepCompleted, isProductPropertiesStepCompleted, isLogosStepCompleted,
      isDeliveryDateCorrected, isJoinOrder, isDisabled, RelatedItemID, ItemGUID, isVisible, LastUID)
    SELECT ShoppingCartIDForGet, j.ProductID, j.ProductionLineID, IFNULL(ShoppingCart_Date(j.DeliveryDate), CURDATE()), IFNULL(j.OrderedQuantity, 0),
      j.ProductColorID, ShoppingCart_Bool(j.isExpressOrder), ShoppingCart_Bool(j.isSampleWithoutLogo), ShoppingCart_Bool(j.isSampleWithLogo),
      ShoppingCart_Bool(j.isProceedWithoutLogo), j.Comment, (ShoppingCart_Bool(j.isChecked) OR j.isChecked IS NULL),
      ShoppingCart_Bool(j.isInitialStepCompleted), ShoppingCart_Bool(j.isDeliveryTimeCompleted), ShoppingCart_Bool(j.isColorStepCompleted),
      ShoppingCart_Bool(j.isSizesStepCompleted), ShoppingCart_Bool(j.isAdditionalCostsStepCompleted), ShoppingCart_Bool(j.isProductPropertiesStepCompleted),
      ShoppingCart_Bool(j.isLogosStepCompleted), ShoppingCart_Bool(j.isDeliveryDateCorrected), ShoppingCart_Bool(j.isJoinOrder),
      ShoppingCart_Bool(j.isDisabled), j.RelatedItemID, j.ItemGUID, (ShoppingCart_Bool(j.isVisible) OR j.isVisible IS NULL), j.UID
    FROM ShoppingCart_Items j WHERE j.ShoppingCartItemID IS NULL AND j.ProductID IS NOT NULL;

    DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Touched;
    CREATE TEMPORARY TABLE ShoppingCart_Touched AS
    SELECT i.ShoppingCartItemID, i.LastUID FROM ShoppingCartItems i JOIN ShoppingCart_Items j ON j.UID = i.LastUID WHERE i.ShoppingCartID = ShoppingCartIDForGet;

    DELETE c FROM ShoppingCartItemLogoColors c JOIN ShoppingCartItemLogos l ON l.ShoppingCartItemLogoID = c.ShoppingCartItemLogoID
      JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = l.ShoppingCartItemID;
    DELETE l FROM ShoppingCartItemLogos l JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = l.ShoppingCartItemID;
    DELETE a FROM ShoppingCartItemAdditionalCosts a JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = a.ShoppingCartItemID;
    DELETE pp FROM ShoppingCartItemProductProperties pp JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = pp.ShoppingCartItemID;
    DELETE ps FROM ShoppingCartItemProductSizes ps JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = ps.ShoppingCartItemID;

    INSERT INTO ShoppingCartItemLogos (ShoppingCartItemID, PrintPriceID, LogoTypeID, NumberOfColors, LogoPositionID, LogoMaxAreaID, FileName,
      LogoPositionComment, Comment, isEmailLogoLater, LastUID)
    SELECT t.ShoppingCartItemID, j.PrintPriceID, j.LogoTypeID, j.NumberOfColors, j.LogoPositionID, j.LogoMaxAreaID, j.FileName,
      j.LogoPositionComment, j.Comment, ShoppingCart_Bool(j.isEmailLogoLater), j.UID
    FROM JSON_TABLE(IFNULL(ShoppingCartItemLogos, '[]'), '$[*]' COLUMNS (PrintPriceID INT PATH '$.PrintPriceID', LogoTypeID INT PATH '$.LogoTypeID',
      NumberOfColors INT PATH '$.NumberOfColors', LogoPositionID INT PATH '$.LogoPositionID', LogoMaxAreaID INT PATH '$.LogoMaxAreaID',
      FileName VARCHAR(255) PATH '$.FileName', LogoPositionComment LONGTEXT PATH '$.LogoPositionComment', Comment LONGTEXT PATH '$.Comment',
      isEmailLogoLater VARCHAR(10) PATH '$.isEmailLogoLater', ParentUID VARCHAR(36) PATH '$.ParentUID', UID VARCHAR(36) PATH '$.UID')) j
    JOIN ShoppingCart_Touched t ON t.LastUID = j.ParentUID;

    INSERT INTO ShoppingCartItemLogoColors (ShoppingCartItemLogoID, Color)
    SELECT l.ShoppingCartItemLogoID, j.Color
    FROM JSON_TABLE(IFNULL(ShoppingCartItemLogoColors, '[]'), '$[*]' COLUMNS (Color VARCHAR(100) PATH '$.Color', ParentUID VARCHAR(36) PATH '$.ParentUID')) j
    JOIN ShoppingCartItemLogos l ON l.LastUID = j.ParentUID
    JOIN ShoppingCart_Touched t ON t.ShoppingCartItemID = l.ShoppingCartItemID;

    INSERT INTO ShoppingCartItemAdditionalCosts (ShoppingCartItemID, ProductAdditionalCostID, ProductAdditionalCostOptionID)
    SELECT t.ShoppingCartItemID, j.ProductAdditionalCostID, j.ProductAdditionalCostOptionID
    FROM JSON_TABLE(IFNULL(ShoppingCartItemAdditionalCosts, '[]'), '$[*]' COLUMNS (ProductAdditionalCostID INT PATH '$.ProductAdditionalCostID',
      ProductAdditionalCostOptionID INT PATH '$.ProductAdditionalCostOptionID', ParentUID VARCHAR(36) PATH '$.ParentUID')) j
    JOIN ShoppingCart_Touched t ON t.LastUID = j.ParentUID;

    INSERT INTO ShoppingCartItemProductProperties (ShoppingCartItemID, ProductPropertyID, ProductOptionID)
    SELECT t.ShoppingCartItemID, j.ProductPropertyID, j.ProductOptionID
    FROM JSON_TABLE(IFNULL(ShoppingCartItemProductProperties, '[]'), '$[*]' COLUMNS (ProductPropertyID INT PATH '$.ProductPropertyID',
      ProductOptionID INT PATH '$.ProductOptionID', ParentUID VARCHAR(36) PATH '$.ParentUID')) j
    JOIN ShoppingCart_Touched t ON t.LastUID = j.ParentUID;

    INSERT INTO ShoppingCartItemProductSizes (ShoppingCartItemID, ProductSizeID, ProductID, OrderedQuantity, SelectedDeliveryDate)
    SELECT t.ShoppingCartItemID, j.ProductSizeID, j.ProductID, j.OrderedQuantity, ShoppingCart_Date(j.SelectedDeliveryDate)
    FROM JSON_TABLE(IFNULL(ShoppingCartItemProductSizes, '[]'), '$[*]' COLUMNS (ProductSizeID INT PATH '$.ProductSizeID', ProductID INT PATH '$.ProductID',
      OrderedQuantity INT PATH '$.OrderedQuantity', SelectedDeliveryDate VARCHAR(50) PATH '$.SelectedDeliveryDate', ParentUID VARCHAR(36) PATH '$.ParentUID')) j
    JOIN ShoppingCart_Touched t ON t.LastUID = j.ParentUID;

    CALL ShoppingCart_SelectItems(ShoppingCartIDForGet, LanguageCode, CustomerID, CurrencyID, ShoppingCartItemIDForGET, NULL, 0, 0, RETURN_VALUE);
  END IF;
  SET RETURN_VALUE = 0;
END //

-- deletes the items of the cart (soft: marks them deleted) and hands back the cart's other items
CREATE PROCEDURE DeleteShoppingCartItems(IN LanguageCode VARCHAR(10), IN UserID INT, IN UserBrowserID VARCHAR(100), IN CustomerID INT, IN CurrencyID INT,
  IN isSoftDelete BOOLEAN, IN ShoppingCartItemIDs LONGTEXT, OUT ShoppingCartIDForGet INT, OUT RETURN_VALUE INT)
BEGIN
  SET ShoppingCartIDForGet = ShoppingCart_CartID(CustomerID, UserID, UserBrowserID);
  IF ShoppingCartIDForGet IS NULL THEN
    SELECT i.ShoppingCartID INTO ShoppingCartIDForGet FROM ShoppingCartItems i
    WHERE i.ShoppingCartItemID IN (SELECT j.ID FROM JSON_TABLE(IFNULL(ShoppingCartItemIDs, '[]'), '$[*]' COLUMNS (ID INT PATH '$.ShoppingCartItemID')) j) LIMIT 1;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Deleted;
  CREATE TEMPORARY TABLE ShoppingCart_Deleted AS
  SELECT i.ShoppingCartItemID FROM ShoppingCartItems i
  WHERE i.ShoppingCartID = ShoppingCartIDForGet
    AND i.ShoppingCartItemID IN (SELECT j.ID FROM JSON_TABLE(IFNULL(ShoppingCartItemIDs, '[]'), '$[*]' COLUMNS (ID INT PATH '$.ShoppingCartItemID')) j);
  IF IFNULL(isSoftDelete, 0) = 1 THEN
    UPDATE ShoppingCartItems i JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = i.ShoppingCartItemID SET i.isDeleted = 1;
  ELSE
    DELETE c FROM ShoppingCartItemLogoColors c JOIN ShoppingCartItemLogos l ON l.ShoppingCartItemLogoID = c.ShoppingCartItemLogoID
      JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = l.ShoppingCartItemID;
    DELETE l FROM ShoppingCartItemLogos l JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = l.ShoppingCartItemID;
    DELETE a FROM ShoppingCartItemAdditionalCosts a JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = a.ShoppingCartItemID;
    DELETE pp FROM ShoppingCartItemProductProperties pp JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = pp.ShoppingCartItemID;
    DELETE ps FROM ShoppingCartItemProductSizes ps JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = ps.ShoppingCartItemID;
    DELETE i FROM ShoppingCartItems i JOIN ShoppingCart_Deleted d ON d.ShoppingCartItemID = i.ShoppingCartItemID;
  END IF;
  IF ShoppingCartIDForGet IS NOT NULL THEN
    CALL ShoppingCart_SelectItems(ShoppingCartIDForGet, LanguageCode, CustomerID, CurrencyID, NULL, NULL, 0, 0, RETURN_VALUE);
  END IF;
  SET RETURN_VALUE = 0;
END //

-- drafts: items left invisible for more than a day; hands back how many went
CREATE PROCEDURE DeleteExpiredDraftShoppingCartItems(OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM ShoppingCartItems WHERE isVisible = 0 AND LastUpdateDate < NOW() - INTERVAL 1 DAY;
  SET RETURN_VALUE = ROW_COUNT();
END //

-- a percentage of a price: the price's own for the customer, else the customer's rate now in force for the price's position
CREATE FUNCTION ShoppingCart_Rate(pKind VARCHAR(20), pCustomerID INT, pChildCustomerID INT, pSupplierID INT, pProductPriceID INT, pPosition INT) RETURNS DOUBLE
RETURN IFNULL(CASE pKind
  WHEN 'profit' THEN IFNULL((SELECT f.SupplierProfitPercentage FROM ProductPriceSupplierProfits f WHERE f.ProductPriceID = pProductPriceID AND f.CustomerID = pCustomerID LIMIT 1),
    (SELECT r.Percentage FROM SupplierProfits sp JOIN SupplierProfitRates r ON r.SupplierProfitID = sp.SupplierProfitID
     WHERE sp.SupplierID = pSupplierID AND sp.CustomerID = pCustomerID AND sp.ValidFrom <= NOW() AND NOW() < sp.ValidTo AND r.ProductPricePosition = pPosition LIMIT 1))
  WHEN 'commission' THEN IFNULL((SELECT f.EvraFenCommissionPercentage FROM ProductPriceEvraFenCommissions f WHERE f.ProductPriceID = pProductPriceID AND f.CustomerID = pCustomerID LIMIT 1),
    (SELECT r.Percentage FROM EvraFenCommissions e JOIN EvraFenCommissionRates r ON r.EvraFenCommissionID = e.EvraFenCommissionID
     WHERE e.CustomerID = pCustomerID AND e.ValidFrom <= NOW() AND NOW() < e.ValidTo AND r.ProductPricePosition = pPosition LIMIT 1))
  ELSE IFNULL((SELECT f.CustomerFeePercentage FROM ProductPriceCustomerFees f WHERE f.ProductPriceID = pProductPriceID AND f.CustomerID = pCustomerID LIMIT 1),
    (SELECT r.Percentage FROM CustomerFee cf JOIN CustomerFeeRates r ON r.CustomerFeeID = cf.CustomerFeeID
     WHERE cf.CustomerID = pCustomerID AND cf.ChildCustomerID <=> pChildCustomerID AND cf.ValidFrom <= NOW() AND NOW() < cf.ValidTo AND r.ProductPricePosition = pPosition LIMIT 1))
  END, 0) //

-- a product price's position; one without takes its place among its product's prices by quantity
CREATE FUNCTION ShoppingCart_PricePosition(pProductPriceID INT) RETURNS INT
RETURN (SELECT IFNULL(pr.ProductPricePosition, COUNT(*)) FROM ProductPrices pr JOIN ProductPrices o ON o.ProductID = pr.ProductID
  AND (o.MinimumQuantity < pr.MinimumQuantity OR (o.MinimumQuantity = pr.MinimumQuantity AND o.ProductPriceID <= pr.ProductPriceID))
  WHERE pr.ProductPriceID = pProductPriceID GROUP BY pr.ProductPriceID) //

-- a cost price with the supplier's profit, EvraFen's commission, the parent shop's fee (not on the products a shop supplies itself) and the
-- shop's fee on top, each on what came before
CREATE FUNCTION ShoppingCart_WithFees(pCustomerID INT, pSupplierID INT, pProductPriceID INT, pPosition INT, pPrice DECIMAL(18,4)) RETURNS DECIMAL(18,4)
BEGIN
  DECLARE vParentID INT DEFAULT (SELECT c.ParentCustomerID FROM Customers c WHERE c.CustomerID = pCustomerID AND NOT c.SupplierID <=> pSupplierID);
  DECLARE vPrice DECIMAL(18,4);
  IF pPosition IS NULL AND pProductPriceID IS NOT NULL THEN
    SET pPosition = ShoppingCart_PricePosition(pProductPriceID);
  END IF;
  SET vPrice = pPrice * (1 + ShoppingCart_Rate('profit', pCustomerID, NULL, pSupplierID, pProductPriceID, pPosition) / 100);
  SET vPrice = vPrice * (1 + ShoppingCart_Rate('commission', pCustomerID, NULL, pSupplierID, pProductPriceID, pPosition) / 100);
  IF vParentID IS NOT NULL THEN
    SET vPrice = vPrice * (1 + ShoppingCart_Rate('fee', vParentID, pCustomerID, pSupplierID, pProductPriceID, pPosition) / 100);
  END IF;
  RETURN vPrice * (1 + ShoppingCart_Rate('fee', pCustomerID, NULL, pSupplierID, pProductPriceID, pPosition) / 100);
END //

CREATE PROCEDURE GetProductsForShoppingCart(IN CurrencyID INT, IN CustomerID INT, IN LanguageCode VARCHAR(10), IN UserID INT, IN ProductIDs LONGTEXT,
  IN ProductionLineIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: UserID (the prices are the web shop's, the same for each of its users)
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Products;
  CREATE TEMPORARY TABLE ShoppingCart_Products AS
  SELECT j.ProductID FROM JSON_TABLE(IFNULL(ProductIDs, '[]'), '$[*]' COLUMNS (ProductID INT PATH '$.ProductID')) j;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Lines;
  CREATE TEMPORARY TABLE ShoppingCart_Lines AS
  SELECT pl.ProductionLineID, pl.ProductID FROM ProductionLines pl
  WHERE pl.ProductionLineID IN (SELECT j.ID FROM JSON_TABLE(IFNULL(ProductionLineIDs, '[]'), '$[*]' COLUMNS (ID INT PATH '$.ProductionLineID')) j);
  -- the prices of the products and of their parents, each with its fees in the cart's currency
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Prices;
  CREATE TEMPORARY TABLE ShoppingCart_Prices AS
  SELECT x.ProductID, pp.ProductID AS PriceProductID, pp.ProductPriceID, pp.MinimumQuantity, pp.MaximumQuantity, pp.isFixedPrice, pp.ProductPricePosition,
         p.SupplierID, p.CurrencyID AS FromCurrencyID
  FROM ShoppingCart_Products x JOIN Products c ON c.ProductID = x.ProductID
  JOIN ProductPrices pp ON pp.ProductID = IFNULL(c.ParentProductID, c.ProductID) JOIN Products p ON p.ProductID = pp.ProductID;

  SELECT p.ProductID, p.SupplierID, p.ProductGroupID, p.ProductBatchID, p.ProductIdManual, p.ParentProductID, p.StockParentProductID,
         cur.Code AS CurrencyCode, cur.Symbol AS CurrencySymbol, cur.ParentCurrencyID, pcur.Code AS ParentCurrencyCode,
         p.PiecesPerUnit, p.UnitWeight, p.UnitHeight, p.UnitWidth, p.UnitDepth, p.UnitsPerCarton, p.CartonWeight, p.CartonHeight, p.CartonWidth,
         p.CartonDepth, p.UnitsOnPallet, ShoppingCart_IsUnitPalette(p.ProductUnitID) AS IsProductUnitPalette,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, p.SampleWithoutLogoPrice) AS SampleWithoutLogoPrice,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, p.SampleWithLogoPrice) AS SampleWithLogoPrice, p.isInternalStockProduct,
         IFNULL(ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID), ShoppingCart_Text(p.ProductID, 'Products', LanguageCode, 'ProductName')) AS ProductName,
         ShoppingCart_Text(p.ProductUnitID, 'ProductUnits', LanguageCode, 'ProductUnitName') AS ProductUnitName,
         p.isTransportationFree, p.DisableTransportationCostCalculation, p.isTransportationHandlingCostFree, c.ParentCustomerID,
         s.Address AS TransportationOriginAddress, s.City AS TransportationOriginCity, s.PostalCode AS TransportationOriginPostalCode,
         s.Country AS SupplierUndersupplierCountry, p.TransportationOriginCountryCode, s.PhoneNumber AS TransportationOriginPhoneNumber,
         s.ContactName AS TransportationOriginContactPerson, s.Name AS TransportationOriginCompanyName, p.isVolumeItem, p.FixedUnits,
         ShoppingCart_VAT(CustomerID) AS VATPercentage,
         w.WarehouseID, w.Address AS WarehouseAddress, w.City AS WarehouseCity, w.PostalCode AS WarehousePostalCode, w.Country AS WarehouseCountry,
         w.PhoneNumber AS WarehousePhoneNumber, w.ContactPerson AS WarehouseContactPerson, w.Name AS WarehouseCompanyName,
         ConvertAmount(CustomerID, IFNULL(w.HandlingCurrencyID, CurrencyID), CurrencyID, w.HandlingPricePerOrderItem) AS HandlingPricePerOrderItem,
         ConvertAmount(CustomerID, IFNULL(w.HandlingCurrencyID, CurrencyID), CurrencyID, w.MinimumHandlingPricePerSuborder) AS MinimumHandlingPricePerSuborder
  FROM ShoppingCart_Products x
  JOIN Products p ON p.ProductID = x.ProductID
  LEFT JOIN Currencies cur ON cur.CurrencyID = CurrencyID
  LEFT JOIN Currencies pcur ON pcur.CurrencyID = cur.ParentCurrencyID
  LEFT JOIN Customers c ON c.CustomerID = CustomerID
  LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
  LEFT JOIN Warehouses w ON w.WarehouseID = p.WarehouseID
  WHERE p.isDeleted = 0;

  SELECT pp.ProductID, pp.ProductPriceID, pp.MinimumQuantity, pp.MaximumQuantity,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pp.ProductPriceID, pp.ProductPricePosition, pp.Price)) AS Price,
         pp.isFixedPrice, pp.ProductPricePosition
  FROM ProductPrices pp JOIN Products p ON p.ProductID = pp.ProductID JOIN ShoppingCart_Products x ON x.ProductID = pp.ProductID
  ORDER BY pp.ProductID, pp.MinimumQuantity;
  SELECT pr.PriceProductID AS ProductID, pp.ProductPriceID, pp.MinimumQuantity, pp.MaximumQuantity,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pp.ProductPriceID, pp.ProductPricePosition, pp.Price)) AS Price,
         pp.isFixedPrice, pp.ProductPricePosition
  FROM ShoppingCart_Prices pr JOIN ProductPrices pp ON pp.ProductPriceID = pr.ProductPriceID
  WHERE pr.PriceProductID <> pr.ProductID ORDER BY pp.ProductID, pp.MinimumQuantity;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_PrintPrices;
  CREATE TEMPORARY TABLE ShoppingCart_PrintPrices AS
  SELECT pr.ProductID, pr.PriceProductID, ppp.ProductPriceID, ppp.ProductPrintPriceID, ppp.LogoTypeID,
         IFNULL(ShoppingCart_Text(ppp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeName'), lt.Code) AS LogoTypeName, ppp.NumberOfColors, ppp.LogoPositionID,
         ShoppingCart_Text(ppp.LogoPositionID, 'LogoPositions', LanguageCode, 'LogoPositionDescription') AS LogoPositionDescription,
         ppp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ScreenChargesCost)) AS ScreenChargesCost,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.SetupCost)) AS SetupCost,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.HandlingCost)) AS HandlingCost, ht.ProductAdditionalCostTypeID AS HandlingCostTypeID,
         ppp.HandlingCostType AS HandlingCostTypeCode,
         ShoppingCart_Text(ht.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName') AS HandlingCostTypeName,
         ConvertAmount(CustomerID, pr.FromCurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, pr.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ToolCost)) AS ToolCost, ppp.IsDefault AS isDefault, ppp.isFixedLogo
  FROM ShoppingCart_Prices pr JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  LEFT JOIN ProductAdditionalCostTypes ht ON ht.Code = ppp.HandlingCostType;
  SELECT * FROM ShoppingCart_PrintPrices WHERE PriceProductID = ProductID;
  SELECT * FROM ShoppingCart_PrintPrices WHERE PriceProductID <> ProductID;
  SELECT pr.ProductID, ppp.ProductPriceID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM ShoppingCart_Prices pr JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  JOIN Translations t ON t.ObjectType = 'ProductPrintPrices' AND t.ObjectID = ppp.ProductPrintPriceID JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE pr.PriceProductID = pr.ProductID;
  SELECT pr.ProductID, ppp.ProductPriceID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM ShoppingCart_Prices pr JOIN ProductPrintPrices ppp ON ppp.ProductPriceID = pr.ProductPriceID
  JOIN Translations t ON t.ObjectType = 'ProductPrintPrices' AND t.ObjectID = ppp.ProductPrintPriceID JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE pr.PriceProductID <> pr.ProductID;
  SELECT f.ProductID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM CustomerProductFixedLogos f JOIN ShoppingCart_Products x ON x.ProductID = f.ProductID WHERE f.CustomerID = CustomerID;
  SELECT cp.ProductID, cp.CustomerID, c.Name AS CustomerName, cp.isApproved, cp.IsPublished AS IsOriginalProductPublished, cp.ImageName, c.DomainName
  FROM Customers_Products cp JOIN ShoppingCart_Products x ON x.ProductID = cp.ProductID LEFT JOIN Customers c ON c.CustomerID = cp.CustomerID;

  -- additional costs and their options: one price a quantity tier of the product (or production line), with the tier's fees
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_Costs;
  CREATE TEMPORARY TABLE ShoppingCart_Costs AS
  SELECT x.ProductID, ac.ProductAdditionalCostID, ConvertAmount(CustomerID, ac.CurrencyID, CurrencyID, ac.Price) AS Price, IFNULL(CurrencyID, ac.CurrencyID) AS CurrencyID,
         ShoppingCart_Text(ac.ProductAdditionalCostID, 'ProductAdditionalCosts', LanguageCode, 'AdditionalCostName') AS ProductAdditionalCostName,
         ac.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
         ShoppingCart_Text(ac.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName') AS ProductAdditionalCostTypeName,
         ac.isOptional, p.SupplierID
  FROM (SELECT ProductID FROM ShoppingCart_Products UNION SELECT ProductID FROM ShoppingCart_Lines) x
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = x.ProductID JOIN Products p ON p.ProductID = x.ProductID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = ac.ProductAdditionalCostTypeID;
  DROP TEMPORARY TABLE IF EXISTS ShoppingCart_CostOptions;
  CREATE TEMPORARY TABLE ShoppingCart_CostOptions AS
  SELECT c.ProductID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID, ConvertAmount(CustomerID, ac.CurrencyID, CurrencyID, aco.Price) AS Price,
         ShoppingCart_Text(o.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', LanguageCode, 'AdditionalCostOptionName') AS ProductAdditionalCostOptionName, c.SupplierID
  FROM ShoppingCart_Costs c JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostID = c.ProductAdditionalCostID
  JOIN Products_ProductAdditionalCostOptions aco ON aco.ProductAdditionalCostOptionID = o.ProductAdditionalCostOptionID AND aco.ProductID = c.ProductID
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductAdditionalCostID = c.ProductAdditionalCostID AND ac.ProductID = c.ProductID;
  SELECT c.ProductID, c.ProductAdditionalCostID, c.Price, c.CurrencyID, c.ProductAdditionalCostName, c.ProductAdditionalCostTypeID, c.ProductAdditionalCostTypeCode,
         c.ProductAdditionalCostTypeName, c.isOptional
  FROM ShoppingCart_Costs c JOIN ShoppingCart_Products x ON x.ProductID = c.ProductID;
  SELECT c.ProductID, c.ProductAdditionalCostID, pr.MinimumQuantity, pr.MaximumQuantity,
         ShoppingCart_WithFees(CustomerID, c.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, c.Price) AS CostPriceWithFees
  FROM ShoppingCart_Costs c JOIN ShoppingCart_Prices pr ON pr.ProductID = c.ProductID;
  SELECT o.ProductID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID, o.Price, o.ProductAdditionalCostOptionName
  FROM ShoppingCart_CostOptions o JOIN ShoppingCart_Products x ON x.ProductID = o.ProductID;
  SELECT o.ProductID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID, pr.MinimumQuantity, pr.MaximumQuantity,
         ShoppingCart_WithFees(CustomerID, o.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, o.Price) AS CostOptionPriceWithFees
  FROM ShoppingCart_CostOptions o JOIN ShoppingCart_Prices pr ON pr.ProductID = o.ProductID;
  SELECT gc.ProductID, gc.ProductGovernmentalCostID, ConvertAmount(CustomerID, gc.CurrencyID, CurrencyID, gc.Price) AS Price, IFNULL(CurrencyID, gc.CurrencyID) AS CurrencyID,
         ShoppingCart_Text(gc.ProductGovernmentalCostID, 'ProductGovernmentalCosts', LanguageCode, 'GovernmentalCostName') AS ProductGovernmentalCostName,
         gc.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
         ShoppingCart_Text(gc.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName') AS ProductAdditionalCostTypeName,
         gc.isOptional, co.Name AS CountryName, co.Alpha2Code AS CountryAlpha2Code, co.Alpha3Code AS CountryAlpha3Code
  FROM Products_ProductGovernmentalCosts gc JOIN ShoppingCart_Products x ON x.ProductID = gc.ProductID
  JOIN ProductGovernmentalCosts g ON g.ProductGovernmentalCostID = gc.ProductGovernmentalCostID
  LEFT JOIN Countries co ON co.Alpha2Code = g.Country
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = gc.ProductAdditionalCostTypeID;

  -- the production lines asked for: their product's measures, the quantity ordered on them so far, their prices with fees
  SELECT pl.ProductionLineID, pl.ProductID, pl.ProductionDate, pl.DeliveryDate, IFNULL(CurrencyID, p.CurrencyID) AS CurrencyID,
         IFNULL(CurrencyID, p.CurrencyID) AS PrintPricesCurrencyID, cur.Code AS CurrencyCode, cur.Symbol AS CurrencySymbol, p.PiecesPerUnit, p.UnitWeight,
         p.UnitsPerCarton, q.Quantity, q.Quantity AS QuantityForFixedLogoProducts, q.Quantity AS QuantityForFixedLogoProducts2, pl.ProductionLineCreationDate,
         pl.DiscountPercentage, CAST(IFNULL(cp.IsLogoDisabled, p.isLogoDisabled) AS SIGNED) AS isLogoDisabled, ShoppingCart_VAT(CustomerID) AS VATPercentage,
         pl.LastUpdateDate, pl.LastUpdatedByUserID, u.UserName AS LastUpdatedByUserName, pl.isLocked, pl.isDeleted, pl.InternalNote, pl.ProductionStartedNote,
         pl.ProductionCompletedNote, p.MinimumOrder
  FROM ShoppingCart_Lines x JOIN ProductionLines pl ON pl.ProductionLineID = x.ProductionLineID JOIN Products p ON p.ProductID = pl.ProductID
  JOIN (SELECT l.ProductionLineID, CAST(IFNULL(SUM(oi.Quantity), 0) AS SIGNED) AS Quantity FROM ProductionLines l
        LEFT JOIN OrderItems oi ON oi.ProductionLineID = l.ProductionLineID AND oi.isDeleted = 0 GROUP BY l.ProductionLineID) q ON q.ProductionLineID = pl.ProductionLineID
  LEFT JOIN Currencies cur ON cur.CurrencyID = IFNULL(CurrencyID, p.CurrencyID)
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID
  LEFT JOIN Users u ON u.UserID = pl.LastUpdatedByUserID;
  SELECT lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price,
         lp.isFixedPrice, lp.ProductPricePosition
  FROM ShoppingCart_Lines x JOIN ProductionLinePrices lp ON lp.ProductionLineID = x.ProductionLineID JOIN Products p ON p.ProductID = x.ProductID
  ORDER BY lp.ProductionLineID, lp.MinimumQuantity;
  SELECT lp.ProductionLineID, lpp.ProductionLinePriceID, lpp.ProductionLinePrintPriceID, lpp.LogoTypeID,
         IFNULL(ShoppingCart_Text(lpp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeName'), lt.Code) AS LogoTypeName, lpp.NumberOfColors, lpp.LogoPositionID,
         ShoppingCart_Text(lpp.LogoPositionID, 'LogoPositions', LanguageCode, 'LogoPositionDescription') AS LogoPositionDescription,
         lpp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.ScreenChargesCost)) AS ScreenChargesCost,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.SetupCost)) AS SetupCost,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.HandlingCost)) AS HandlingCost, lpp.HandlingCostTypeID, t.Code AS HandlingCostTypeCode,
         ShoppingCart_Text(lpp.HandlingCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName') AS HandlingCostTypeName,
         ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.ToolCost)) AS ToolCost, lpp.isFixedLogo
  FROM ShoppingCart_Lines x JOIN ProductionLinePrices lp ON lp.ProductionLineID = x.ProductionLineID
  JOIN ProductionLinePrintPrices lpp ON lpp.ProductionLinePriceID = lp.ProductionLinePriceID JOIN Products p ON p.ProductID = x.ProductID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = lpp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = lpp.LogoMaxAreaID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = lpp.HandlingCostTypeID;
  -- (the same table as the products' fixed logos: its rows name the line, not the product)
  SELECT x.ProductionLineID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM CustomerProductFixedLogos f JOIN ShoppingCart_Lines x ON x.ProductID = f.ProductID WHERE f.CustomerID = CustomerID;
  SELECT x.ProductionLineID, c.ProductAdditionalCostID, c.Price, c.CurrencyID, c.ProductAdditionalCostName, c.ProductAdditionalCostTypeID, c.ProductAdditionalCostTypeCode,
         c.ProductAdditionalCostTypeName, c.isOptional
  FROM ShoppingCart_Lines x JOIN ShoppingCart_Costs c ON c.ProductID = x.ProductID;
  SELECT x.ProductionLineID, c.ProductAdditionalCostID, lp.MinimumQuantity, lp.MaximumQuantity,
         ShoppingCart_WithFees(CustomerID, c.SupplierID, NULL, lp.ProductPricePosition, c.Price) AS CostPriceWithFees
  FROM ShoppingCart_Lines x JOIN ShoppingCart_Costs c ON c.ProductID = x.ProductID JOIN ProductionLinePrices lp ON lp.ProductionLineID = x.ProductionLineID;
  SELECT x.ProductionLineID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID, o.Price, o.ProductAdditionalCostOptionName
  FROM ShoppingCart_Lines x JOIN ShoppingCart_CostOptions o ON o.ProductID = x.ProductID;
  SELECT x.ProductionLineID, o.ProductAdditionalCostID, o.ProductAdditionalCostOptionID, lp.MinimumQuantity, lp.MaximumQuantity,
         ShoppingCart_WithFees(CustomerID, o.SupplierID, NULL, lp.ProductPricePosition, o.Price) AS CostOptionPriceWithFees
  FROM ShoppingCart_Lines x JOIN ShoppingCart_CostOptions o ON o.ProductID = x.ProductID JOIN ProductionLinePrices lp ON lp.ProductionLineID = x.ProductionLineID;
END //

DELIMITER ;
