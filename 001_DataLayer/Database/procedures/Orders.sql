-- Procedures of the orders: orders, suborders, order items, their notes, files, notifications and payments.
DELIMITER //

-- The orders, suborders and order items listed in the temporary tables SelectedOrders and SelectedOrderItems (GetOrders, GetOrdersProfit);
-- an order's own language names its products where none is asked.
CREATE PROCEDURE GetOrdersSelected(IN LanguageCode VARCHAR(10), IN TotalItemsCount INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT o.OrderID, o.OrderCreationDate, o.OrderIdManual, o.OrderStatusID, os.Code AS OrderStatusCode, o.OrderStatusDate,
    o.PaymentAuthorizationStatusID, pas.Code AS PaymentAuthorizationStatusCode, pas.Name AS PaymentAuthorizationStatusName,
    o.CustomerID, c.Name AS CustomerName, c.CompanyName AS CustomerCompanyName, c.Address AS CustomerAddress, c.City AS CustomerCity,
    c.ZipCode AS CustomerPostalCode, c.Country AS CustomerCountry, c.ImageName AS CustomerImageName, c.ContactNumber AS CustomerContactNumber,
    c.ContactEmail AS CustomerContactEmail, c.DomainName AS CustomerDomainName, cc.Name AS CustomerCountryName, c.VAT AS CustomerVAT,
    c.BankName AS CustomerBankName, c.AccountNumber AS CustomerAccountNumber, c.IbanNumber AS CustomerIbanNumber, c.SwiftNumber AS CustomerSwiftNumber,
    c.OrderConfirmationOnlyForISPs, c.SupplierID AS CustomerSupplierID, c.isSocialMediaSharingEnabled, c.ContactPerson AS CustomerContactPerson,
    c.SalesEmail AS CustomerSalesEmail, c.SupportEmail AS CustomerSupportEmail, c.SalesLinkEmail AS CustomerSalesLinkEmail, c.Website AS CustomerWebsite,
    IFNULL((SELECT t.Main FROM CustomerThemes t WHERE t.CustomerID = o.CustomerID ORDER BY t.ThemeID LIMIT 1), '') AS CustomerTheme,
    o.UserID, u.Name AS UserName, u.Email AS UserEmail, u.PhoneNumber AS UserPhoneNumber, u.DiscountPercentage AS UserDiscountPercentage,
    u.EmailForInvoices, o.UserCompanyName AS CompanyName, o.Purchaseorderno, c.Name AS ShopDetailsName, o.UserDepartment,
    o.InvoiceRecipient, o.InvoiceAddress, o.InvoiceAddress2, o.InvoiceAddress3, o.InvoiceCity, o.InvoicePostalCode, o.InvoiceCountry,
    COALESCE(ict.PropertyValue, ic.Name) AS InvoiceCountryName, o.InvoicePhoneNumber, o.UserCompanyName, o.PhoneNumber, o.Email, o.InvoiceRecipientEmail,
    o.DeliveryRecipient, o.DeliveryAddress, o.DeliveryAddress2, o.DeliveryAddress3, o.DeliveryCity, o.DeliveryPostalCode, o.DeliveryCountry,
    COALESCE(dct.PropertyValue, dc.Name) AS DeliveryCountryName, o.DeliveryCompanyName, o.DeliveryPhoneNumber, o.DeliveryEmail, o.DeliveryInstructions, o.DeliveryAddressType,
    o.VAT, o.EANNumber, o.Comment, o.PackingType,
    o.PaymentTypeID, pt.Code AS PaymentTypeCode, ptt.Name AS PaymentTypeName, o.isPaymentReceived, o.PaymentTermID, ptm.Name AS PaymentTermName,
    o.OrderAmount, o.AdjustedAmount, o.RemainingCapturableAmount, o.CurrencyID, cu.Code AS CurrencyCode, o.VATPercentage, o.LanguageCode,
    o.InternalNote, o.AuthorisationErrorMessage, o.OrderFileName,
    o.ePayTxnID, o.ePayOrderID, o.ePayAmmount, o.ePayCurrency, o.ePayDate, o.ePayTime, o.ePayTxnFee, o.ePayPaymentType, o.ePayCardNo,
    o.ePayFraud, o.ePayPayerCountry, o.ePayIssuerCountry, o.ePayHash,
    o.LN31ID, o.LastUpdateDate, o.LastUpdatedByUserID, lu.Name AS LastUpdatedByUserName, o.isDeleted, o.isInternalOrder,
    c.ParentCustomerID, pc.Address AS ParentCustomerAddress, pc.City AS ParentCustomerCity, pc.VAT AS ParentCustomerVAT,
    pc.ContactNumber AS ParentCustomerContactNumber, pc.ContactEmail AS ParentCustomerContactEmail, pc.ImageName AS ParentCustomerImageName,
    pc.BankName AS ParentCustomerBankName, pc.AccountNumber AS ParentCustomerAccountNumber, pc.IbanNumber AS ParentCustomerIbanNumber,
    pc.SwiftNumber AS ParentCustomerSwiftNumber, pc.SalesEmail AS ParentCustomerSalesEmail, pc.SupportEmail AS ParentCustomerSupportEmail,
    pc.SalesLinkEmail AS ParentCustomerSalesLinkEmail, pc.Website AS ParentCustomerWebsite,
    o.UserBudgetID, o.UserBudgetAmount,
    (SELECT ub.UserBudgetID FROM UserBudgets ub WHERE ub.UserID = o.UserID AND ub.isEnabled = 1 AND NOW() BETWEEN ub.ValidFrom AND ub.ValidTo LIMIT 1) AS UserActiveBudgetID,
    TotalItemsCount
  FROM SelectedOrders s
  JOIN Orders o ON o.OrderID = s.OrderID
  JOIN OrderStatuses os ON os.OrderStatusID = o.OrderStatusID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Customers pc ON pc.CustomerID = c.ParentCustomerID
  LEFT JOIN Countries cc ON cc.Alpha2Code = c.Country
  LEFT JOIN Countries ic ON ic.Alpha2Code = o.InvoiceCountry
  LEFT JOIN Countries dc ON dc.Alpha2Code = o.DeliveryCountry
  LEFT JOIN PaymentAuthorizationStatuses pas ON pas.PaymentAuthorizationStatusID = o.PaymentAuthorizationStatusID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Users lu ON lu.UserID = o.LastUpdatedByUserID
  LEFT JOIN PaymentTypes pt ON pt.PaymentTypeID = o.PaymentTypeID
  LEFT JOIN PaymentTerms ptm ON ptm.PaymentTermID = o.PaymentTermID
  LEFT JOIN Languages l ON l.Code = IFNULL(LanguageCode, o.LanguageCode)
  LEFT JOIN PaymentTypeTranslations ptt ON ptt.PaymentTypeID = o.PaymentTypeID AND ptt.LanguageID = l.LanguageID
  LEFT JOIN Translations ict ON ict.ObjectType = 'Countries' AND ict.ObjectID = ic.CountryID AND ict.LanguageID = l.LanguageID AND ict.PropertyName = 'CountryName'
  LEFT JOIN Translations dct ON dct.ObjectType = 'Countries' AND dct.ObjectID = dc.CountryID AND dct.LanguageID = l.LanguageID AND dct.PropertyName = 'CountryName'
  LEFT JOIN Currencies cu ON cu.CurrencyID = o.CurrencyID
  ORDER BY o.OrderID DESC;

  SELECT so.SuborderID, so.OrderID, so.SuborderNumber, so.DeliveryDate, so.SupplierID, sp.Name AS SupplierName,
    so.TransportationCost, so.TransportationBasicCost, so.TransportationHandlingCost, so.TransportationOriginalHandlingCost,
    so.TransportationOrganisation, so.WarehouseID, w.Country AS WarehouseCountry, so.IsPickupatWarehouse, sp.Country AS TransportationOriginCountryCode,
    (SELECT MAX(n.OrderNotificationID) FROM OrderNotifications n WHERE n.SuborderID = so.SuborderID) AS OrderNotificationID
  FROM SelectedOrders s
  JOIN Suborders so ON so.OrderID = s.OrderID AND EXISTS (SELECT 1 FROM SelectedOrderItems x JOIN OrderItems oi ON oi.OrderItemID = x.OrderItemID
                                                          WHERE oi.SuborderID = so.SuborderID)
  LEFT JOIN Suppliers sp ON sp.SupplierID = so.SupplierID
  LEFT JOIN Warehouses w ON w.WarehouseID = so.WarehouseID;

  SELECT oi.OrderItemID, oi.OrderID, o.OrderIdManual, oi.OrderItemCreationDate, oi.OrderItemIdManual, oi.SuborderID, so.SuborderNumber,
    so.TransportationCost AS SuborderTransportationCost, oi.TransportationCost, oi.TransportationHandlingCost,
    p.SupplierID, sp.Name AS SupplierName, oi.ProductID, p.ProductIdManual, IFNULL(pn.PropertyValue, '') AS ProductName, IFNULL(pd.PropertyValue, '') AS ProductDescription, p.ImageName, p.MinimumOrder, p.MinimumProductionOrder, p.PiecesPerUnit,
    -- the program takes the item's own choice of a sample under the product's names
    p.UnitWeight, p.UnitsPerCarton, p.FixedUnits, oi.isSampleWithoutLogo AS AllowOrderSampleWithoutLogo, p.SampleWithoutLogoPrice, oi.isSampleWithLogo AS AllowOrderSampleWithLogo,
    p.SampleWithLogoPrice, p.isInternalStockProduct, p.ParentProductID, p.FixedLogoTypeID, p.FixedNumberOfColors, p.ProductBatchID,
    oi.Quantity, oi.ProductionLineID, oi.ProductionLinePriceID, pl.ProductionDate, pl.DeliveryDate, pl.DiscountPercentage AS ProductionLineDiscountPercentage,
    -- the line's other items; the program adds the item's own quantity unless the order is completed
    CAST(IFNULL((SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0
      AND (x.OrderItemID <> oi.OrderItemID OR o.OrderStatusID = 3)), 0) AS SIGNED) AS ProductionLineOrderedQuantity,
    CAST(IFNULL((SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0
      AND (x.OrderItemID <> oi.OrderItemID OR o.OrderStatusID = 3)), 0) AS SIGNED) AS ProductionLineOrderedQuantityForFixedLogoProducts,
    CAST(IFNULL((SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0
      AND (x.OrderItemID <> oi.OrderItemID OR o.OrderStatusID = 3)), 0) AS SIGNED) AS ProductionLineOrderedQuantityForFixedLogoProducts2,
    oi.Comment, oi.ProductColorID, oi.ProductSizeID, oi.DiscountPercentage, CAST(cp.ProductDiscountPercentage AS DOUBLE) AS ProductDiscountPercentage, oi.isDeleted, oi.isEmailLogolater,
    oi.InternalNote, oi.isExpressOrder, oi.isTransportationFree, oi.isTransportationHandlingCostFree, oi.isTransportationCalculated,
    oi.UserResponse, oi.LogoGUID, oi.isPlacedBelowMPQ, oi.MPQNotificationSent, oi.TransportationServiceType, oi.TransportationOrganisation,
    sp.Address AS TransportationOriginAddress, sp.City AS TransportationOriginCity, sp.PostalCode AS TransportationOriginPostalCode, sp.Country AS TransportationOriginCountry,
    sp.PhoneNumber AS TransportationOriginPhoneNumber, sp.ContactName AS TransportationOriginPersonName, sp.Name AS TransportationOriginCompanyName,
    oi.AdjustedProductPrice, oi.OrderitemUpdateDate, oi.ShippingCompany, oi.TrackingNumber, oi.IsPickupatWarehouse, oi.IsShipmentInvoice,
    oi.UpdatedTransportationCost, oi.AdditionalTransporationCost, oi.ShippingFee, oi.OrderitemCustomFee, oi.ShippingMethod,
    oi.EstimatedArrivalDate, oi.AdjustedCostPrice
  FROM SelectedOrderItems s
  JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Products p ON p.ProductID = oi.ProductID
  JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID
  LEFT JOIN Suborders so ON so.SuborderID = oi.SuborderID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  LEFT JOIN Customers_Products cp ON cp.CustomerID = o.CustomerID AND cp.ProductID = oi.ProductID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = s.LanguageCode)
  LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = oi.ProductID AND pd.PropertyName = 'ProductDescription'
    AND pd.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = s.LanguageCode)
  ORDER BY oi.OrderItemID;

END //

-- The product properties and options chosen for the order items listed in the temporary table SelectedOrderItems (GetOrders).
CREATE PROCEDURE SelectOrderItemsProperties()
BEGIN
  SELECT DISTINCT s.OrderID, s.OrderItemID, x.ProductPropertyID,
    ProductText(x.ProductPropertyID, 'ProductProperties', s.LanguageCode, 'PropertyName', NULL) AS ProductPropertyName
  FROM SelectedOrderItems s JOIN OrderItems_ProductOptions x ON x.OrderItemID = s.OrderItemID;
  SELECT s.OrderID, s.OrderItemID, x.ProductPropertyID, x.ProductOptionID,
    ProductText(x.ProductOptionID, 'ProductOptions', s.LanguageCode, 'ProductOptionName', NULL) AS ProductOptionName
  FROM SelectedOrderItems s JOIN OrderItems_ProductOptions x ON x.OrderItemID = s.OrderItemID;
END //

-- The additional costs (with their chosen options) of the order items in SelectedOrderItems, at the prices they were ordered at.
CREATE PROCEDURE SelectOrderItemsAdditionalCosts()
BEGIN
  SELECT s.OrderID, s.OrderItemID, x.ProductAdditionalCostID, x.Price AS CostPrice, x.ProductAdditionalCostTypeID,
    IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
    ProductText(x.ProductAdditionalCostID, 'ProductAdditionalCosts', s.LanguageCode, 'AdditionalCostName', NULL) AS ProductAdditionalCostName,
    ProductText(x.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', s.LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS ProductAdditionalCostTypeName
  FROM SelectedOrderItems s JOIN OrderItems_ProductAdditionalCosts x ON x.OrderItemID = s.OrderItemID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = x.ProductAdditionalCostTypeID;
  SELECT s.OrderID, s.OrderItemID, x.ProductAdditionalCostID, x.ProductAdditionalCostOptionID, x.OptionPrice AS CostOptionPrice,
    ProductText(x.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', s.LanguageCode, 'AdditionalCostOptionName', NULL) AS ProductAdditionalCostOptionName
  FROM SelectedOrderItems s JOIN OrderItems_ProductAdditionalCosts x ON x.OrderItemID = s.OrderItemID
  WHERE x.ProductAdditionalCostOptionID IS NOT NULL;
END //

-- The governmental costs of the order items in SelectedOrderItems, at the prices they were ordered at.
CREATE PROCEDURE SelectOrderItemsGovernmentalCosts()
BEGIN
  SELECT s.OrderID, s.OrderItemID, x.ProductGovernmentalCostID, x.Price AS GovernmentalCostPrice, x.ProductAdditionalCostTypeID,
    IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
    ProductText(x.ProductGovernmentalCostID, 'ProductGovernmentalCosts', s.LanguageCode, 'GovernmentalCostName', NULL) AS ProductGovernmentalCostName,
    ProductText(x.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', s.LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS ProductAdditionalCostTypeName
  FROM SelectedOrderItems s JOIN OrderItems_ProductGovernmentalCosts x ON x.OrderItemID = s.OrderItemID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = x.ProductAdditionalCostTypeID;
END //

-- The option each state of the order items in SelectedOrderItems was entered with.
CREATE PROCEDURE SelectOrderItemsStateOptions()
BEGIN
  SELECT s.OrderID, ois.OrderItemID, op.OrderItemStateID, op.OrderItemStateOptionID, op.isDeleted, op.Code AS StateOptionCode,
    IFNULL(ProductText(op.OrderItemStateOptionID, 'OrderItemStateOptions', s.LanguageCode, 'OrderItemStateOptionName', NULL), op.Code) AS StateOptionName
  FROM SelectedOrderItems s
  JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = s.OrderItemID
  JOIN OrderItemStateOptions op ON op.OrderItemStateID = ois.OrderItemStateID AND op.Code = JSON_VALUE(ois.Properties, '$.StateOptionCode');
END //

-- The logos printed on the order items in SelectedOrderItems and, where WithColors, their colours.
CREATE PROCEDURE SelectOrderItemsLogos(IN WithColors BOOLEAN)
BEGIN
  SELECT s.OrderID, s.OrderItemID, l.OrderLogoID, l.LogoTypeID, l.NumberOfColors, l.LogoPositionID, l.LogoMaxAreaID, l.FileName,
    l.LogoPositionComment, l.Comment, l.isEmailLogoLater,
    ProductText(l.LogoTypeID, 'LogoTypes', s.LanguageCode, 'LogoTypeName', NULL) AS LogoTypeName,
    ProductText(l.LogoPositionID, 'LogoPositions', s.LanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription,
    ma.Description AS LogoMaxAreaDescription,
    -- the number of colours in the words the program reads in English and Danish (OrderLogos.cs)
    CONCAT_WS(', ', ProductText(l.LogoTypeID, 'LogoTypes', s.LanguageCode, 'LogoTypeName', NULL), CONCAT(l.NumberOfColors, IF(s.LanguageCode = 'da', ' farve(r)', ' color(s)'))) AS PrintPriceDescription
  FROM SelectedOrderItems s JOIN OrderLogos l ON l.OrderItemID = s.OrderItemID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = l.LogoMaxAreaID
  ORDER BY l.OrderLogoID;
  IF WithColors THEN
    SELECT s.OrderID, s.OrderItemID, lc.OrderLogoID, lc.OrderLogoColorID, lc.Color
    FROM SelectedOrderItems s JOIN OrderLogos l ON l.OrderItemID = s.OrderItemID JOIN OrderLogoColors lc ON lc.OrderLogoID = l.OrderLogoID
    ORDER BY lc.OrderLogoColorID;
  END IF;
END //

-- The prices of the production lines of the order items in SelectedOrderItems, with their print prices and the web shops' own
-- supplier profits, EvraFen commissions and customer fees on them.
CREATE PROCEDURE SelectOrderItemsPrices()
BEGIN
  SELECT s.OrderID, s.OrderItemID, plp.ProductionLineID, plp.ProductionLinePriceID, plp.MinimumQuantity, plp.MaximumQuantity, plp.Price,
    plp.isFixedPrice, plp.ProductPricePosition
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLinePrices plp ON plp.ProductionLineID = oi.ProductionLineID
  ORDER BY plp.MinimumQuantity;
  SELECT s.OrderID, s.OrderItemID, pp.ProductionLinePriceID, pp.ProductionLinePrintPriceID, pp.LogoTypeID, pp.NumberOfColors, pp.LogoPositionID,
    pp.LogoMaxAreaID, pp.isFixedLogo, pp.Price, pp.ScreenChargesCost, pp.SetupCost, pp.HandlingCost, pp.HandlingCostTypeID, h.Code AS HandlingCostTypeCode,
    pp.ToolCost, ProductText(pp.LogoTypeID, 'LogoTypes', s.LanguageCode, 'LogoTypeName', NULL) AS LogoTypeName, ma.Description AS LogoMaxAreaDescription
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLinePrices plp ON plp.ProductionLineID = oi.ProductionLineID
  JOIN ProductionLinePrintPrices pp ON pp.ProductionLinePriceID = plp.ProductionLinePriceID
  LEFT JOIN HandlingCostTypes h ON h.HandlingCostTypeID = pp.HandlingCostTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = pp.LogoMaxAreaID;
  SELECT s.OrderID, s.OrderItemID, x.ProductionLinePriceID, x.ProductionLinePriceSupplierProfitID, x.CustomerID, x.SupplierProfitPercentage
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLinePrices plp ON plp.ProductionLineID = oi.ProductionLineID
  JOIN ProductionLinePriceSupplierProfits x ON x.ProductionLinePriceID = plp.ProductionLinePriceID;
  SELECT s.OrderID, s.OrderItemID, x.ProductionLinePriceID, x.ProductionLinePriceEvraFenCommissionID, x.CustomerID, x.EvraFenCommissionPercentage
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLinePrices plp ON plp.ProductionLineID = oi.ProductionLineID
  JOIN ProductionLinePriceEvraFenCommissions x ON x.ProductionLinePriceID = plp.ProductionLinePriceID;
  SELECT s.OrderID, s.OrderItemID, x.ProductionLinePriceID, x.ProductionLinePriceCustomerFeeID, x.CustomerID, x.CustomerFeePercentage
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLinePrices plp ON plp.ProductionLineID = oi.ProductionLineID
  JOIN ProductionLinePriceCustomerFees x ON x.ProductionLinePriceID = plp.ProductionLinePriceID;
END //

-- The general supplier profits (of the items' suppliers), EvraFen commissions and customer fees, with their rates, of the web shops
-- of the orders of SelectedOrderItems, and the fees their parent shops take on them.
CREATE PROCEDURE SelectOrderItemsRates()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS RateCustomers;
  CREATE TEMPORARY TABLE RateCustomers AS
  SELECT DISTINCT o.CustomerID, c.ParentCustomerID, p.SupplierID
  FROM SelectedOrderItems s JOIN Orders o ON o.OrderID = s.OrderID JOIN Customers c ON c.CustomerID = o.CustomerID
  JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID JOIN Products p ON p.ProductID = oi.ProductID;
  DROP TEMPORARY TABLE IF EXISTS RateSets;
  CREATE TEMPORARY TABLE RateSets (Kind VARCHAR(20) NOT NULL, ID INT NOT NULL);
  INSERT INTO RateSets
  SELECT DISTINCT 'SupplierProfit', sp.SupplierProfitID FROM SupplierProfits sp
  JOIN RateCustomers r ON r.CustomerID = sp.CustomerID AND r.SupplierID = sp.SupplierID;
  INSERT INTO RateSets
  SELECT DISTINCT 'EvraFenCommission', e.EvraFenCommissionID FROM EvraFenCommissions e WHERE e.CustomerID IN (SELECT r.CustomerID FROM RateCustomers r);
  INSERT INTO RateSets
  SELECT DISTINCT 'CustomerFee', f.CustomerFeeID FROM CustomerFee f
  JOIN RateCustomers r ON (f.CustomerID = r.CustomerID AND f.ChildCustomerID IS NULL) OR (f.CustomerID = r.ParentCustomerID AND f.ChildCustomerID = r.CustomerID);
  SELECT sp.SupplierProfitID, sp.SupplierID, sp.CustomerID, sp.ValidFrom, sp.ValidTo
  FROM RateSets k JOIN SupplierProfits sp ON sp.SupplierProfitID = k.ID WHERE k.Kind = 'SupplierProfit' ORDER BY sp.SupplierProfitID DESC;
  SELECT r.SupplierProfitRateID, r.SupplierProfitID, r.Percentage, r.ProductPricePosition
  FROM RateSets k JOIN SupplierProfitRates r ON r.SupplierProfitID = k.ID WHERE k.Kind = 'SupplierProfit';
  SELECT e.EvraFenCommissionID, e.CustomerID, e.ValidFrom, e.ValidTo
  FROM RateSets k JOIN EvraFenCommissions e ON e.EvraFenCommissionID = k.ID WHERE k.Kind = 'EvraFenCommission' ORDER BY e.EvraFenCommissionID DESC;
  SELECT r.EvraFenCommissionRateID, r.EvraFenCommissionID, r.Percentage, r.ProductPricePosition
  FROM RateSets k JOIN EvraFenCommissionRates r ON r.EvraFenCommissionID = k.ID WHERE k.Kind = 'EvraFenCommission';
  SELECT f.CustomerFeeID, f.CustomerID, f.ChildCustomerID, f.ValidFrom, f.ValidTo
  FROM RateSets k JOIN CustomerFee f ON f.CustomerFeeID = k.ID WHERE k.Kind = 'CustomerFee' ORDER BY f.CustomerFeeID DESC;
  SELECT r.CustomerFeeRateID, r.CustomerFeeID, r.Percentage, r.ProductPricePosition
  FROM RateSets k JOIN CustomerFeeRates r ON r.CustomerFeeID = k.ID WHERE k.Kind = 'CustomerFee';
  DROP TEMPORARY TABLE RateSets;
  DROP TEMPORARY TABLE RateCustomers;
END //

CREATE PROCEDURE GetOrders(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN SupplierID INT, IN CustomerID INT, IN UserID INT,
  IN OrderIdManual VARCHAR(50), IN OrderItemStateID INT, IN OrderItemStateOptionID INT, IN OrderItemStateOptionMessage VARCHAR(255),
  IN OrderItemStateOptionDate VARCHAR(20), IN UserName VARCHAR(255), IN OrderRecipient VARCHAR(255), IN ProductIdManual VARCHAR(50),
  IN DeliveryDate DATETIME, IN PaymentTypeID INT, IN ProductionLineID INT, IN OrderPlacedFromDate DATETIME, IN OrderPlacedToDate DATETIME,
  IN DocumentNumber VARCHAR(50), IN IsOrdersSearch BOOLEAN, IN UserSupplierID INT, IN UserUndersupplierID INT, IN UndersupplierID INT,
  IN DistributorUserID INT, IN TrackingNumber VARCHAR(100), IN Carrier VARCHAR(100), IN LoggedInCustomerID INT, IN InvoiceCountryCode VARCHAR(10),
  IN DeliveryCountryCode VARCHAR(10), IN Ongoing BOOLEAN, IN History BOOLEAN, IN SampleOrders BOOLEAN, IN UnfinishedOrders BOOLEAN,
  IN FinishedOrders BOOLEAN, IN OnlyUnauthorisedOrders BOOLEAN, IN OnlyISPs BOOLEAN, IN OnlySampleOrders BOOLEAN, IN OnlyDeletedOrders BOOLEAN,
  IN OnlyExpressOrders BOOLEAN, IN OnlyOrdersWithoutTransportation BOOLEAN, IN OnlyInternalOrders BOOLEAN, IN IncludChildShopOrders BOOLEAN,
  IN IncludeBatchProductionLines BOOLEAN, IN ProductName VARCHAR(255), IN StatesCriteriaTableParameter LONGTEXT, IN OrderID INT, IN OrderItemID INT,
  IN UnauthorizedOrders BOOLEAN, IN IsHistory BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE total INT;
  DECLARE skipped INT;
  DECLARE vOneOrder BOOLEAN DEFAULT OrderID IS NOT NULL OR OrderItemID IS NOT NULL;
  SET PageSize = IFNULL(PageSize, 1000000), skipped = (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1000000);
  -- the documents and order mails ask for Danish as 'dk' (the code of their text files); the language's code is 'da'
  SET LanguageCode = IF(LanguageCode = 'dk', 'da', LanguageCode);

  -- the orders that match every filter given; an order item's filters ask for one of the order's items
  DROP TEMPORARY TABLE IF EXISTS MatchingOrders;
  CREATE TEMPORARY TABLE MatchingOrders (OrderID INT PRIMARY KEY);
  INSERT INTO MatchingOrders
  SELECT o.OrderID FROM Orders o
  JOIN Customers c ON c.CustomerID = o.CustomerID
  JOIN OrderStatuses os ON os.OrderStatusID = o.OrderStatusID
  LEFT JOIN Users u ON u.UserID = o.UserID
  WHERE o.isDeleted = IFNULL(OnlyDeletedOrders, 0)
    AND (OrderID IS NULL OR o.OrderID = OrderID)
    AND (OrderItemID IS NULL OR o.OrderID = (SELECT oi.OrderID FROM OrderItems oi WHERE oi.OrderItemID = OrderItemID))
    AND (vOneOrder OR IFNULL(OnlyDeletedOrders, 0) = 1 OR o.isAuthorized = 1 - IFNULL(OnlyUnauthorisedOrders, 0)
         OR (IFNULL(UnauthorizedOrders, 0) = 1 AND o.isAuthorized = 0))
    AND (CustomerID IS NULL OR o.CustomerID = CustomerID OR (IFNULL(IncludChildShopOrders, 0) = 1 AND c.ParentCustomerID = CustomerID))
    AND (LoggedInCustomerID IS NULL OR o.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID)
    AND (UserID IS NULL OR o.UserID = UserID)
    AND (OrderIdManual IS NULL OR o.OrderIdManual LIKE CONCAT('%', OrderIdManual, '%'))
    AND (UserName IS NULL OR u.Name LIKE CONCAT('%', UserName, '%'))
    AND (OrderRecipient IS NULL OR o.DeliveryRecipient LIKE CONCAT('%', OrderRecipient, '%') OR o.InvoiceRecipient LIKE CONCAT('%', OrderRecipient, '%'))
    AND (PaymentTypeID IS NULL OR o.PaymentTypeID = PaymentTypeID)
    AND (OrderPlacedFromDate IS NULL OR o.OrderCreationDate >= OrderPlacedFromDate)
    AND (OrderPlacedToDate IS NULL OR o.OrderCreationDate <= OrderPlacedToDate)
    AND (InvoiceCountryCode IS NULL OR o.InvoiceCountry = InvoiceCountryCode)
    AND (DeliveryCountryCode IS NULL OR o.DeliveryCountry = DeliveryCountryCode)
    AND (IFNULL(OnlyInternalOrders, 0) = 0 OR o.isInternalOrder = 1)
    AND (IFNULL(Ongoing, 0) = 0 OR os.Code <> 'ORDER_COMPLETED')
    AND (IFNULL(History, 0) = 0 OR os.Code = 'ORDER_COMPLETED')
    AND (IsHistory IS NULL OR (os.Code = 'ORDER_COMPLETED') = IsHistory)
    AND (DocumentNumber IS NULL OR o.OrderIdManual = DocumentNumber
         OR EXISTS (SELECT 1 FROM Suborders so WHERE so.OrderID = o.OrderID AND so.SuborderNumber = DocumentNumber)
         OR EXISTS (SELECT 1 FROM Invoices i WHERE i.OrderID = o.OrderID AND i.InvoiceNumber = DocumentNumber))
    AND (SupplierID IS NULL AND UserSupplierID IS NULL AND UserUndersupplierID IS NULL AND UndersupplierID IS NULL AND DistributorUserID IS NULL
         AND ProductIdManual IS NULL AND ProductName IS NULL AND DeliveryDate IS NULL AND ProductionLineID IS NULL AND TrackingNumber IS NULL
         AND Carrier IS NULL AND IFNULL(OnlyISPs, 0) = 0 AND IFNULL(OnlyExpressOrders, 0) = 0 AND IFNULL(SampleOrders, 0) = 0
         AND IFNULL(OnlySampleOrders, 0) = 0 AND IFNULL(OnlyOrdersWithoutTransportation, 0) = 0
      OR EXISTS (SELECT 1 FROM OrderItems oi JOIN Products p ON p.ProductID = oi.ProductID
                 JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID
                 WHERE oi.OrderID = o.OrderID AND oi.isDeleted = 0
                   AND (SupplierID IS NULL OR p.SupplierID = SupplierID)
                   AND (UserSupplierID IS NULL OR p.SupplierID = UserSupplierID)
                   AND (UserUndersupplierID IS NULL OR p.UndersupplierID = UserUndersupplierID)
                   AND (UndersupplierID IS NULL OR p.UndersupplierID = UndersupplierID)
                   AND (DistributorUserID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductRoles pr JOIN Users_ProductRoles ur ON ur.ProductRoleID = pr.ProductRoleID
                                                             WHERE pr.ProductID = oi.ProductID AND ur.UserID = DistributorUserID))
                   AND (ProductIdManual IS NULL OR p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%'))
                   AND (ProductName IS NULL OR ProductText(oi.ProductID, 'Products', IFNULL(LanguageCode, o.LanguageCode), 'ProductName', NULL) LIKE CONCAT('%', ProductName, '%'))
                   AND (DeliveryDate IS NULL OR DATE(pl.DeliveryDate) = DATE(DeliveryDate))
                   AND (ProductionLineID IS NULL OR oi.ProductionLineID = ProductionLineID
                        OR (IFNULL(IncludeBatchProductionLines, 0) = 1 AND p.ProductBatchID = (SELECT bp.ProductBatchID FROM ProductionLines bl
                            JOIN Products bp ON bp.ProductID = bl.ProductID WHERE bl.ProductionLineID = ProductionLineID)))
                   AND (TrackingNumber IS NULL OR oi.TrackingNumber LIKE CONCAT('%', TrackingNumber, '%'))
                   AND (Carrier IS NULL OR oi.ShippingCompany LIKE CONCAT('%', Carrier, '%'))
                   AND (IFNULL(OnlyISPs, 0) = 0 OR p.isInternalStockProduct = 1)
                   AND (IFNULL(OnlyExpressOrders, 0) = 0 OR oi.isExpressOrder = 1)
                   AND (IFNULL(SampleOrders, 0) = 0 AND IFNULL(OnlySampleOrders, 0) = 0 OR oi.isSampleWithLogo = 1 OR oi.isSampleWithoutLogo = 1)
                   AND (IFNULL(OnlyOrdersWithoutTransportation, 0) = 0 OR oi.isTransportationCalculated = 0)))
    -- finished: every item of the order is dispatched
    AND (IFNULL(FinishedOrders, 0) = 0 OR NOT EXISTS (SELECT 1 FROM OrderItems oi WHERE oi.OrderID = o.OrderID AND oi.isDeleted = 0
         AND NOT EXISTS (SELECT 1 FROM OrderItems_OrderItemStates ois JOIN OrderItemStates st ON st.OrderItemStateID = ois.OrderItemStateID
                         WHERE ois.OrderItemID = oi.OrderItemID AND ois.isDeleted = 0 AND st.Code = 'DISPATCHED')))
    AND (vOneOrder OR IFNULL(UnfinishedOrders, 0) = 0 OR EXISTS (SELECT 1 FROM OrderItems oi WHERE oi.OrderID = o.OrderID AND oi.isDeleted = 0
         AND NOT EXISTS (SELECT 1 FROM OrderItems_OrderItemStates ois JOIN OrderItemStates st ON st.OrderItemStateID = ois.OrderItemStateID
                         WHERE ois.OrderItemID = oi.OrderItemID AND ois.isDeleted = 0 AND st.Code = 'DISPATCHED')))
    AND (OrderItemStateID IS NULL OR EXISTS (SELECT 1 FROM OrderItems oi JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = oi.OrderItemID
                                             WHERE oi.OrderID = o.OrderID AND ois.OrderItemStateID = OrderItemStateID))
    AND (OrderItemStateOptionID IS NULL AND OrderItemStateOptionMessage IS NULL AND OrderItemStateOptionDate IS NULL
      OR EXISTS (SELECT 1 FROM OrderItems oi JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = oi.OrderItemID
                 LEFT JOIN OrderItemStateOptions op ON op.OrderItemStateID = ois.OrderItemStateID AND op.Code = JSON_VALUE(ois.Properties, '$.StateOptionCode')
                 WHERE oi.OrderID = o.OrderID AND ois.isDeleted = 0
                   AND (OrderItemStateOptionID IS NULL OR op.OrderItemStateOptionID = OrderItemStateOptionID)
                   AND (OrderItemStateOptionMessage IS NULL OR ois.Properties LIKE CONCAT('%', OrderItemStateOptionMessage, '%'))
                   AND (OrderItemStateOptionDate IS NULL OR LEFT(IFNULL(JSON_VALUE(ois.Properties, '$.date'), ois.StartTime), 10) = OrderItemStateOptionDate)))
    -- an empty list of state criteria asks for no criteria
    AND (IFNULL(JSON_LENGTH(StatesCriteriaTableParameter), 0) = 0 OR EXISTS (SELECT 1 FROM OrderItems oi
      JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = oi.OrderItemID
      JOIN JSON_TABLE(StatesCriteriaTableParameter, '$[*]' COLUMNS(OrderItemStateID INT PATH '$.OrderItemStateID',
        OrderItemStateOptionID INT PATH '$.OrderItemStateOptionID')) sc ON sc.OrderItemStateID = ois.OrderItemStateID
      LEFT JOIN OrderItemStateOptions op ON op.OrderItemStateOptionID = sc.OrderItemStateOptionID
      WHERE oi.OrderID = o.OrderID AND (sc.OrderItemStateOptionID IS NULL OR op.Code = JSON_VALUE(ois.Properties, '$.StateOptionCode'))));
  SELECT COUNT(*) INTO total FROM MatchingOrders;

  DROP TEMPORARY TABLE IF EXISTS SelectedOrders;
  CREATE TEMPORARY TABLE SelectedOrders (OrderID INT PRIMARY KEY);
  INSERT INTO SelectedOrders SELECT m.OrderID FROM MatchingOrders m ORDER BY m.OrderID DESC LIMIT skipped, PageSize;
  DROP TEMPORARY TABLE MatchingOrders;
  DROP TEMPORARY TABLE IF EXISTS SelectedOrderItems;
  CREATE TEMPORARY TABLE SelectedOrderItems (OrderItemID INT PRIMARY KEY, OrderID INT NOT NULL, LanguageCode VARCHAR(10));
  INSERT INTO SelectedOrderItems
  SELECT oi.OrderItemID, oi.OrderID, IFNULL(LanguageCode, o.LanguageCode)
  FROM SelectedOrders s JOIN Orders o ON o.OrderID = s.OrderID JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0;

  CALL GetOrdersSelected(LanguageCode, total, RETURN_VALUE);

  IF IFNULL(IsOrdersSearch, 0) = 0 THEN
    -- ProductProperties, ProductOptions, ProductAdditionalCosts, ProductAdditionalCostsOptions, ProductGovernmentalCosts, OrderLogos, OrderLogoColors
    CALL SelectOrderItemsProperties();
    CALL SelectOrderItemsAdditionalCosts();
    CALL SelectOrderItemsGovernmentalCosts();
    CALL SelectOrderItemsLogos(TRUE);
    -- OrderItemFiles
    SELECT s.OrderID, f.OrderItemID, f.OrderItemFileID AS FileID, f.FileTypeID, ft.Name AS FileTypeName, f.FileTitle, f.FileName
    FROM SelectedOrderItems s
    JOIN OrderItemFiles f ON f.OrderItemID = s.OrderItemID
    LEFT JOIN FileTypes ft ON ft.FileTypeID = f.FileTypeID
    ORDER BY f.OrderItemFileID;
    -- OrderItemStates, OrderItemStateOptions (the option each item's state was entered with)
    SELECT s.OrderID, ois.OrderItemID, ois.OrderItemStateID, st.isAutomatic, ois.isDeleted, st.Name AS StateName, st.Code AS StateCode,
      ois.Properties, ois.StartTime, ois.UpdateTime, ois.EndTime
    FROM SelectedOrderItems s
    JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = s.OrderItemID
    JOIN OrderItemStates st ON st.OrderItemStateID = ois.OrderItemStateID
    ORDER BY ois.StartTime, st.OrderItemStateID;
    CALL SelectOrderItemsStateOptions();
    -- ProductionLines
    SELECT s.OrderID, s.OrderItemID, pl.ProductionLineID, pl.ProductionDate, pl.DeliveryDate, pl.DiscountPercentage
    FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
    JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID;
    -- ProductionLinePrices, ProductionLinePrintPrices, ProductionLinePriceSupplierProfits, ProductionLinePriceEvraFenCommissions, ProductionLinePriceCustomerFees
    CALL SelectOrderItemsPrices();
    -- SupplierProfit, SupplierProfitRates, EvraFenCommission, EvraFenCommissionRates, CustomerFee, CustomerFeeRates
    CALL SelectOrderItemsRates();
    -- UPSShipment
    SELECT t.OrderID, t.UPSShipmentTrackingID, t.GraphicImage, t.OrderNumber, t.SuborderNumber
    FROM SelectedOrders s JOIN UPSShipmentTrackings t ON t.OrderID = s.OrderID ORDER BY t.UPSShipmentTrackingID;
  END IF;
  DROP TEMPORARY TABLE SelectedOrderItems;
  DROP TEMPORARY TABLE SelectedOrders;
END //

CREATE PROCEDURE UpdateOrderInternalNote(IN OrderID INT, IN InternalNote LONGTEXT, IN RemainingCapturableAmount DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o SET o.InternalNote = InternalNote, o.RemainingCapturableAmount = IFNULL(RemainingCapturableAmount, o.RemainingCapturableAmount)
  WHERE o.OrderID = OrderID;
  SELECT o.InternalNote FROM Orders o WHERE o.OrderID = OrderID;
END //

CREATE PROCEDURE UpdateOrderAuthorisationErrorMessage(IN OrderID INT, IN AuthorisationErrorMessage LONGTEXT, IN ePayTxnId VARCHAR(100),
  IN ePayAmount INT, IN ePayCurrency INT, IN RestoreShoppingCartItems BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o SET o.AuthorisationErrorMessage = AuthorisationErrorMessage, o.ePayTxnID = IFNULL(ePayTxnId, o.ePayTxnID),
    o.ePayAmmount = IFNULL(ePayAmount, o.ePayAmmount), o.ePayCurrency = IFNULL(ePayCurrency, o.ePayCurrency)
  WHERE o.OrderID = OrderID;
  SET RETURN_VALUE = ROW_COUNT();
  -- a payment that failed can give the buyer the order's items back in the shopping cart, with their product options
  IF IFNULL(RestoreShoppingCartItems, 0) = 1 AND RETURN_VALUE = 1 THEN
    INSERT INTO ShoppingCarts (CustomerID, UserID)
    SELECT o.CustomerID, o.UserID FROM Orders o
    WHERE o.OrderID = OrderID AND NOT EXISTS (SELECT 1 FROM ShoppingCarts sc WHERE sc.CustomerID = o.CustomerID AND sc.UserID = o.UserID);
    INSERT INTO ShoppingCartItems (ShoppingCartID, ProductID, ProductionLineID, DeliveryDate, OrderedQuantity, ProductColorID, isExpressOrder,
      isSampleWithoutLogo, isSampleWithLogo, Comment, ItemGUID)
    SELECT (SELECT MIN(sc.ShoppingCartID) FROM ShoppingCarts sc WHERE sc.CustomerID = o.CustomerID AND sc.UserID = o.UserID),
      oi.ProductID, oi.ProductionLineID, pl.DeliveryDate, oi.Quantity, oi.ProductColorID, oi.isExpressOrder, oi.isSampleWithoutLogo, oi.isSampleWithLogo,
      oi.Comment, CONCAT('order-item-', oi.OrderItemID)
    FROM Orders o JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0
    JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID
    WHERE o.OrderID = OrderID;
    INSERT INTO ShoppingCartItemProductProperties (ShoppingCartItemID, ProductPropertyID, ProductOptionID)
    SELECT sci.ShoppingCartItemID, x.ProductPropertyID, x.ProductOptionID
    FROM OrderItems oi JOIN OrderItems_ProductOptions x ON x.OrderItemID = oi.OrderItemID
    JOIN ShoppingCartItems sci ON sci.ItemGUID = CONCAT('order-item-', oi.OrderItemID)
    WHERE oi.OrderID = OrderID AND oi.isDeleted = 0;
  END IF;
END //

CREATE PROCEDURE UpdateOrderItemInternalNote(IN OrderItemID INT, IN InternalNote LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.InternalNote = InternalNote WHERE oi.OrderItemID = OrderItemID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateOrderItemsDeliveryDate(IN OrderItemIDs LONGTEXT, IN ChangeArrivalDateForCustomerIDs LONGTEXT, IN DeliveryDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS ChangedProductionLines;
  CREATE TEMPORARY TABLE ChangedProductionLines AS
  SELECT DISTINCT oi.OrderID, pl.ProductionLineID, pl.DeliveryDate AS PreviousDeliveryDate
  FROM JSON_TABLE(OrderItemIDs, '$[*]' COLUMNS(ID INT PATH '$.ID')) ids
  JOIN OrderItems oi ON oi.OrderItemID = ids.ID
  JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID;
  UPDATE ProductionLines pl JOIN ChangedProductionLines c ON c.ProductionLineID = pl.ProductionLineID SET pl.DeliveryDate = DeliveryDate;
  -- the shops named (the carriers' and warehouses' own shops) get the items' estimated arrival date moved with it
  UPDATE OrderItems oi
  JOIN JSON_TABLE(OrderItemIDs, '$[*]' COLUMNS(ID INT PATH '$.ID')) ids ON ids.ID = oi.OrderItemID
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN JSON_TABLE(IFNULL(ChangeArrivalDateForCustomerIDs, '[]'), '$[*]' COLUMNS(ID INT PATH '$.ID')) c ON c.ID = o.CustomerID
  SET oi.EstimatedArrivalDate = DeliveryDate;
  SELECT c.OrderID, c.ProductionLineID, c.PreviousDeliveryDate FROM ChangedProductionLines c;
  DROP TEMPORARY TABLE ChangedProductionLines;
END //

CREATE PROCEDURE UpdateOrderItemUserResponse(IN OrderItemID INT, IN UserResponse BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.UserResponse = UserResponse WHERE oi.OrderItemID = OrderItemID;
  SET RETURN_VALUE = IF(ROW_COUNT() = 1, 0, -1);
END //

CREATE PROCEDURE DeleteOrder(IN OrderID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o SET o.isDeleted = 1 WHERE o.OrderID = OrderID AND o.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateOrderSetIsPaymentReceived(IN OrderID INT, IN IsPaymentReceived BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o SET o.isPaymentReceived = IsPaymentReceived WHERE o.OrderID = OrderID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateOrderPaymentAuthorizationStatus(IN OrderID INT, IN StatusCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o JOIN PaymentAuthorizationStatuses pas ON pas.Code = StatusCode
  SET o.PaymentAuthorizationStatusID = pas.PaymentAuthorizationStatusID
  WHERE o.OrderID = OrderID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateTransportationCostByAmount(IN OrderID INT, IN SuborderID INT, IN Amount DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Suborders so SET so.TransportationCost = Amount
  WHERE (SuborderID IS NOT NULL AND so.SuborderID = SuborderID) OR (SuborderID IS NULL AND so.OrderID = OrderID);
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
END //

CREATE PROCEDURE GetOrderItemStateIDByStateCode(IN StateCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT IFNULL(MAX(s.OrderItemStateID), 0) INTO RETURN_VALUE FROM OrderItemStates s WHERE s.Code = StateCode;
END //

CREATE PROCEDURE enterOrderItemState(IN OrderItemID INT, IN OrderItemStateID INT, IN Properties LONGTEXT, IN OrderItemStateOptionCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  -- the state's option is kept in its properties as StateOptionCode
  IF OrderItemStateOptionCode IS NOT NULL THEN
    SET Properties = JSON_SET(IFNULL(Properties, '{}'), '$.StateOptionCode', OrderItemStateOptionCode);
  END IF;
  INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES (OrderItemID, OrderItemStateID, Properties)
  ON DUPLICATE KEY UPDATE Properties = VALUES(Properties), UpdateTime = NOW();
  SELECT oi.OrderID FROM OrderItems oi WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE CreateOrderItemFiles(IN OrderItemID INT, IN OrderItemFilesTableParameter LONGTEXT, OUT NumberOfOrderItemFilesCreated INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO OrderItemFiles (OrderItemID, FileTypeID, FileTitle, FileName)
  SELECT OrderItemID, f.FileTypeID, f.FileTitle, f.FileName
  FROM JSON_TABLE(OrderItemFilesTableParameter, '$[*]' COLUMNS(FileTypeID INT PATH '$.FileTypeID', FileTitle VARCHAR(255) PATH '$.FileTitle',
    FileName VARCHAR(255) PATH '$.FileName')) f
  WHERE EXISTS (SELECT 1 FROM OrderItems oi WHERE oi.OrderItemID = OrderItemID);
  SET NumberOfOrderItemFilesCreated = ROW_COUNT();
END //

CREATE PROCEDURE DeleteOrderItemFile(IN OrderItemFileID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE f FROM OrderItemFiles f WHERE f.OrderItemFileID = OrderItemFileID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE AuthorizeOrder(IN OrderID INT, IN PaymentTypeID INT, IN ePayTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Orders o
  JOIN JSON_TABLE(ePayTableParameter, '$[*]' COLUMNS(ePayTxnID VARCHAR(100) PATH '$.ePayTxnID', ePayOrderID VARCHAR(100) PATH '$.ePayOrderID',
    ePayAmmount INT PATH '$.ePayAmmount', ePayCurrency INT PATH '$.ePayCurrency', ePayDate VARCHAR(20) PATH '$.ePayDate',
    ePayTime VARCHAR(20) PATH '$.ePayTime', ePayTxnFee INT PATH '$.ePayTxnFee', ePayPaymentType INT PATH '$.ePayPaymentType',
    ePayCardNo VARCHAR(50) PATH '$.ePayCardNo', ePayFraud INT PATH '$.ePayFraud', ePayPayerCountry VARCHAR(10) PATH '$.ePayPayerCountry',
    ePayIssuerCountry VARCHAR(10) PATH '$.ePayIssuerCountry', ePayHash VARCHAR(100) PATH '$.ePayHash',
    changePaymentToInvoice VARCHAR(5) PATH '$.changePaymentToInvoice')) e
  SET o.isAuthorized = 1, o.OrderStatusID = 2, o.OrderStatusDate = NOW(),
    o.PaymentTypeID = IF(e.changePaymentToInvoice = 'True', 3, IFNULL(PaymentTypeID, o.PaymentTypeID)),
    o.ePayTxnID = e.ePayTxnID, o.ePayOrderID = e.ePayOrderID, o.ePayAmmount = e.ePayAmmount, o.ePayCurrency = e.ePayCurrency,
    o.ePayDate = e.ePayDate, o.ePayTime = e.ePayTime, o.ePayTxnFee = e.ePayTxnFee, o.ePayPaymentType = e.ePayPaymentType,
    o.ePayCardNo = e.ePayCardNo, o.ePayFraud = e.ePayFraud, o.ePayPayerCountry = e.ePayPayerCountry,
    o.ePayIssuerCountry = e.ePayIssuerCountry, o.ePayHash = e.ePayHash
  WHERE o.OrderID = OrderID AND o.isAuthorized = 0 AND o.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE DeleteOrderItemSimple(IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.isDeleted = 1 WHERE oi.OrderItemID = OrderItemID AND oi.isDeleted = 0;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE GetOrderNotificationsBySuborderID(IN SuborderID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT n.OrderNotificationID, n.NotificationMessage, n.NotificationSentUTC
  FROM OrderNotifications n WHERE n.SuborderID = SuborderID
  ORDER BY n.OrderNotificationID;
END //

CREATE PROCEDURE CreateOrderNotification(IN SuborderID INT, IN NotificationMessage LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO OrderNotifications (SuborderID, NotificationMessage)
  SELECT so.SuborderID, NotificationMessage FROM Suborders so WHERE so.SuborderID = SuborderID;
  SELECT so.OrderID INTO RETURN_VALUE FROM Suborders so WHERE so.SuborderID = SuborderID AND ROW_COUNT() = 1;
END //

CREATE PROCEDURE GetOrderNotificationsAlarms(IN PageSize INT, IN PageIndex INT, IN LoggedInCustomerID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE total INT;
  DECLARE skipped INT;
  SET skipped = (PageIndex - 1) * PageSize;
  SELECT COUNT(*) INTO total
  FROM Suborders so JOIN Orders o ON o.OrderID = so.OrderID JOIN Customers c ON c.CustomerID = o.CustomerID
  WHERE o.isDeleted = 0 AND o.isAuthorized = 1 AND c.OrderNotificationAlarmWeeks IS NOT NULL AND so.DeliveryDate IS NOT NULL
    AND (c.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID)
    AND (CustomerID IS NULL OR c.CustomerID = CustomerID);
  SELECT so.SuborderID, o.OrderID, so.SuborderNumber, so.DeliveryDate, u.Name AS UserName, o.UserCompanyName AS CompanyName,
    ic.Name AS InvoiceCountryName, dc.Name AS DeliveryCountryName, c.CustomerID, c.Name AS CustomerName,
    CAST(DATEDIFF(so.DeliveryDate - INTERVAL c.OrderNotificationAlarmWeeks WEEK, CURDATE()) AS SIGNED) AS DaysToNotificationAlarm,
    (SELECT MAX(n.OrderNotificationID) FROM OrderNotifications n WHERE n.SuborderID = so.SuborderID) AS OrderNotificationID,
    total AS TotalItemsCount
  FROM Suborders so JOIN Orders o ON o.OrderID = so.OrderID JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Countries ic ON ic.Alpha2Code = o.InvoiceCountry
  LEFT JOIN Countries dc ON dc.Alpha2Code = o.DeliveryCountry
  WHERE o.isDeleted = 0 AND o.isAuthorized = 1 AND c.OrderNotificationAlarmWeeks IS NOT NULL AND so.DeliveryDate IS NOT NULL
    AND (c.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID)
    AND (CustomerID IS NULL OR c.CustomerID = CustomerID)
  ORDER BY so.DeliveryDate, so.SuborderID
  LIMIT skipped, PageSize;
END //

CREATE PROCEDURE getOrderDesigns(IN PageSize INT, IN PageIndex INT, IN CustomerID INT, IN UserID INT, IN OrderDesignID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE total INT;
  DECLARE skipped INT;
  SET PageSize = IFNULL(PageSize, 1), skipped = (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1);
  DROP TEMPORARY TABLE IF EXISTS SelectedOrderDesigns;
  CREATE TEMPORARY TABLE SelectedOrderDesigns (OrderDesignID INT PRIMARY KEY);
  INSERT INTO SelectedOrderDesigns
  SELECT d.OrderDesignID FROM OrderDesigns d
  WHERE (OrderDesignID IS NULL OR d.OrderDesignID = OrderDesignID)
    AND (OrderDesignID IS NOT NULL OR IFNULL(CustomerID, 0) = 0 OR d.CustomerID = CustomerID)
    AND (UserID IS NULL OR d.UserID = UserID)
  ORDER BY d.OrderDesignID DESC
  LIMIT skipped, PageSize;
  SELECT COUNT(*) INTO total FROM OrderDesigns d
  WHERE (OrderDesignID IS NULL OR d.OrderDesignID = OrderDesignID)
    AND (OrderDesignID IS NOT NULL OR IFNULL(CustomerID, 0) = 0 OR d.CustomerID = CustomerID)
    AND (UserID IS NULL OR d.UserID = UserID);
  SELECT d.OrderDesignID, d.UserID, d.CustomerID, d.CompanyName, d.UserName, d.Email, d.ProductName, d.ArtNo, d.ProductDescription,
    d.LogoPosition, total AS TotalItemsCount
  FROM SelectedOrderDesigns s JOIN OrderDesigns d ON d.OrderDesignID = s.OrderDesignID
  ORDER BY d.OrderDesignID DESC;
  SELECT f.OrderDesignFileID, f.OrderDesignID, f.FileName
  FROM SelectedOrderDesigns s JOIN OrderDesignFiles f ON f.OrderDesignID = s.OrderDesignID
  ORDER BY f.OrderDesignFileID;
  DROP TEMPORARY TABLE SelectedOrderDesigns;
END //

CREATE PROCEDURE CreateOrderDesign(IN UserID INT, IN CustomerID INT, IN CompanyName VARCHAR(255), IN UserName VARCHAR(255), IN Email VARCHAR(255),
  IN ProductName VARCHAR(255), IN ArtNo VARCHAR(100), IN ProductDescription LONGTEXT, IN LogoPosition VARCHAR(255),
  IN OrderDesignFilesTableParameter LONGTEXT, OUT OrderDesignID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO OrderDesigns (UserID, CustomerID, CompanyName, UserName, Email, ProductName, ArtNo, ProductDescription, LogoPosition)
  VALUES (UserID, CustomerID, CompanyName, UserName, Email, ProductName, ArtNo, ProductDescription, LogoPosition);
  SET OrderDesignID = LAST_INSERT_ID();
  INSERT INTO OrderDesignFiles (OrderDesignID, FileName)
  SELECT OrderDesignID, f.FileName
  FROM JSON_TABLE(IFNULL(OrderDesignFilesTableParameter, '[]'), '$[*]' COLUMNS(FileName VARCHAR(255) PATH '$.FileName')) f;
END //

CREATE PROCEDURE DeleteOrderDesign(IN OrderDesignID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE f FROM OrderDesignFiles f WHERE f.OrderDesignID = OrderDesignID;
  DELETE d FROM OrderDesigns d WHERE d.OrderDesignID = OrderDesignID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE GetOrdersByMonths(IN NumberOfMonths INT, IN SupplierID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT CAST(YEAR(o.OrderCreationDate) AS SIGNED) AS OrdersYear, CAST(MONTH(o.OrderCreationDate) AS SIGNED) AS OrdersMonth,
    CAST(COUNT(*) AS SIGNED) AS NumberOfOrders
  FROM Orders o
  WHERE o.isDeleted = 0 AND o.isAuthorized = 1
    AND o.OrderCreationDate >= DATE_FORMAT(UTC_DATE(), '%Y-%m-01') - INTERVAL (NumberOfMonths - 1) MONTH
    AND (CustomerID IS NULL OR o.CustomerID = CustomerID)
    AND (SupplierID IS NULL OR EXISTS (SELECT 1 FROM OrderItems oi JOIN Products p ON p.ProductID = oi.ProductID
                                       WHERE oi.OrderID = o.OrderID AND p.SupplierID = SupplierID))
  GROUP BY YEAR(o.OrderCreationDate), MONTH(o.OrderCreationDate)
  ORDER BY OrdersYear, OrdersMonth;
END //

CREATE PROCEDURE CreateInvoice(IN InvoiceType VARCHAR(50), IN InvoiceData LONGTEXT, IN OrderID INT, IN OrderNumber VARCHAR(100), IN Prefix VARCHAR(100),
  IN CurrentINVDetails LONGTEXT, IN SubOrderID INT, IN OrderItemID INT, IN IsShipmentInvoice BOOLEAN, IN DispatchDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vPaymentTermsNumberOfDays INT DEFAULT 0;
  DECLARE vChangeDeliveryDateText BOOLEAN DEFAULT FALSE;
  -- unread: Prefix (the order's number before its first '-': the documents are numbered per order, which OrderID names)
  INSERT INTO Invoices (OrderID, SubOrderID, OrderItemID, InvoiceType, InvoiceTypeID, InvoiceNumber, InvoiceData, CurrentINVDetails, isShipmentInvoice, DispatchDate)
  SELECT OrderID, SubOrderID, OrderItemID, InvoiceType, t.InvoiceTypeID,
    IF(t.InvoiceTypeID IS NULL, OrderNumber, CONCAT(t.NumberPrefix, '-', OrderNumber, '-',
      (SELECT IFNULL(MAX(CAST(SUBSTRING_INDEX(x.InvoiceNumber, '-', -1) AS UNSIGNED)), 0) + 1 FROM Invoices x
       WHERE x.OrderID = OrderID AND x.InvoiceType = InvoiceType AND x.InvoiceNumber REGEXP '-[0-9]+$'))),
    JSON_INSERT(InvoiceData, '$.DomainName', c.DomainName), CurrentINVDetails, IsShipmentInvoice, DispatchDate
  FROM (SELECT 1) one LEFT JOIN InvoiceTypes t ON t.Code = InvoiceType
  LEFT JOIN Orders o ON o.OrderID = OrderID LEFT JOIN Customers c ON c.CustomerID = o.CustomerID;
  SELECT c.PaymentTermsNumberOfDays, c.ChangeDeliveryDateText INTO vPaymentTermsNumberOfDays, vChangeDeliveryDateText
  FROM Orders o JOIN Customers c ON c.CustomerID = o.CustomerID WHERE o.OrderID = OrderID;
  SELECT i.InvoiceID, i.OrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CreationDate AS InvoiceCreationDate,
    vPaymentTermsNumberOfDays AS PaymentTermsNumberOfDays, vChangeDeliveryDateText AS ChangeDeliveryDateText
  FROM Invoices i WHERE i.InvoiceID = LAST_INSERT_ID();
END //

CREATE PROCEDURE GetDeleteOrderAmountStatus(IN OrderID INT, IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT o.OrderIdManual, oi.OrderItemID, c.DomainName,
    JSON_VALUE(ois.Properties, '$.StateOptionCode') AS StateOptionCode,
    (SELECT i.InvoiceData FROM Invoices i WHERE i.OrderID = o.OrderID AND i.InvoiceType = 'PROFORMA_INVOICE' ORDER BY i.InvoiceID DESC LIMIT 1) AS InvoiceData
  FROM Orders o
  JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN OrderItemStates st ON st.Code = 'USER_PAID'
  LEFT JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = oi.OrderItemID AND ois.OrderItemStateID = st.OrderItemStateID
  WHERE o.OrderID = OrderID AND (OrderItemID IS NULL OR oi.OrderItemID = OrderItemID);
END //

CREATE PROCEDURE UpdateOrder(IN OrderID INT, IN OnlyRecalculateTransportationCosts BOOLEAN, IN OrderTableParameter LONGTEXT,
  IN OrderItemsTableParameter LONGTEXT, IN OrderItemsProductPropertiesTableParameter LONGTEXT, IN OrderLogosTableParameter LONGTEXT,
  IN OrderLogoColorsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  -- the order's addresses and payment, its items and their options, logos and logo colours are saved (each row by its Action:
  -- Insert, Update or Delete; a value left out stays) unless only the transportation costs are recalculated
  IF IFNULL(OnlyRecalculateTransportationCosts, 0) = 0 THEN
    UPDATE Orders o
    JOIN JSON_TABLE(IFNULL(OrderTableParameter, '[]'), '$[*]' COLUMNS(UserCompanyName VARCHAR(255) PATH '$.UserCompanyName',
      InvoiceRecipient VARCHAR(255) PATH '$.InvoiceRecipient', InvoiceAddress VARCHAR(255) PATH '$.InvoiceAddress',
      InvoiceAddress2 VARCHAR(255) PATH '$.InvoiceAddress2', InvoiceAddress3 VARCHAR(255) PATH '$.InvoiceAddress3', InvoiceCity VARCHAR(100) PATH '$.InvoiceCity',
      InvoicePostalCode VARCHAR(20) PATH '$.InvoicePostalCode', InvoiceCountry VARCHAR(10) PATH '$.InvoiceCountry',
      DeliveryRecipient VARCHAR(255) PATH '$.DeliveryRecipient', DeliveryAddress VARCHAR(255) PATH '$.DeliveryAddress',
      DeliveryAddress2 VARCHAR(255) PATH '$.DeliveryAddress2', DeliveryAddress3 VARCHAR(255) PATH '$.DeliveryAddress3', DeliveryCity VARCHAR(100) PATH '$.DeliveryCity',
      DeliveryPostalCode VARCHAR(20) PATH '$.DeliveryPostalCode', DeliveryCountry VARCHAR(10) PATH '$.DeliveryCountry',
      DeliveryCompanyName VARCHAR(255) PATH '$.DeliveryCompanyName', DeliveryPhoneNumber VARCHAR(50) PATH '$.DeliveryPhoneNumber',
      DeliveryEmail VARCHAR(255) PATH '$.DeliveryEmail', DeliveryInstructions VARCHAR(1000) PATH '$.DeliveryInstructions', VAT VARCHAR(50) PATH '$.VAT',
      Email VARCHAR(255) PATH '$.Email', PhoneNumber VARCHAR(50) PATH '$.PhoneNumber', PaymentTypeID INT PATH '$.PaymentTypeID',
      LastUpdatedByUserID INT PATH '$.LastUpdatedByUserID', AdjustedAmount DECIMAL(18,4) PATH '$.AdjustedAmount', Purchaseorderno VARCHAR(100) PATH '$.Purchaseorderno',
      UserID INT PATH '$.UserID', EANNumber VARCHAR(50) PATH '$.EANNumber', InvoiceEmail VARCHAR(255) PATH '$.InvoiceEmail',
      InvoicePhoneNumber VARCHAR(50) PATH '$.InvoicePhoneNumber')) j
    SET o.UserCompanyName = IFNULL(j.UserCompanyName, o.UserCompanyName), o.InvoiceRecipient = IFNULL(j.InvoiceRecipient, o.InvoiceRecipient),
      o.InvoiceAddress = IFNULL(j.InvoiceAddress, o.InvoiceAddress), o.InvoiceAddress2 = IFNULL(j.InvoiceAddress2, o.InvoiceAddress2),
      o.InvoiceAddress3 = IFNULL(j.InvoiceAddress3, o.InvoiceAddress3), o.InvoiceCity = IFNULL(j.InvoiceCity, o.InvoiceCity),
      o.InvoicePostalCode = IFNULL(j.InvoicePostalCode, o.InvoicePostalCode), o.InvoiceCountry = IFNULL(j.InvoiceCountry, o.InvoiceCountry),
      o.DeliveryRecipient = IFNULL(j.DeliveryRecipient, o.DeliveryRecipient), o.DeliveryAddress = IFNULL(j.DeliveryAddress, o.DeliveryAddress),
      o.DeliveryAddress2 = IFNULL(j.DeliveryAddress2, o.DeliveryAddress2), o.DeliveryAddress3 = IFNULL(j.DeliveryAddress3, o.DeliveryAddress3),
      o.DeliveryCity = IFNULL(j.DeliveryCity, o.DeliveryCity), o.DeliveryPostalCode = IFNULL(j.DeliveryPostalCode, o.DeliveryPostalCode),
      o.DeliveryCountry = IFNULL(j.DeliveryCountry, o.DeliveryCountry), o.DeliveryCompanyName = IFNULL(j.DeliveryCompanyName, o.DeliveryCompanyName),
      o.DeliveryPhoneNumber = IFNULL(j.DeliveryPhoneNumber, o.DeliveryPhoneNumber), o.DeliveryEmail = IFNULL(j.DeliveryEmail, o.DeliveryEmail),
      o.DeliveryInstructions = IFNULL(j.DeliveryInstructions, o.DeliveryInstructions), o.VAT = IFNULL(j.VAT, o.VAT), o.Email = IFNULL(j.Email, o.Email),
      o.PhoneNumber = IFNULL(j.PhoneNumber, o.PhoneNumber), o.PaymentTypeID = IFNULL(j.PaymentTypeID, o.PaymentTypeID),
      o.AdjustedAmount = IFNULL(j.AdjustedAmount, o.AdjustedAmount), o.Purchaseorderno = IFNULL(j.Purchaseorderno, o.Purchaseorderno),
      o.UserID = IFNULL(j.UserID, o.UserID), o.EANNumber = IFNULL(j.EANNumber, o.EANNumber),
      o.InvoiceRecipientEmail = IFNULL(j.InvoiceEmail, o.InvoiceRecipientEmail), o.InvoicePhoneNumber = IFNULL(j.InvoicePhoneNumber, o.InvoicePhoneNumber),
      o.LastUpdatedByUserID = IFNULL(j.LastUpdatedByUserID, o.LastUpdatedByUserID), o.LastUpdateDate = NOW()
    WHERE o.OrderID = OrderID;

    UPDATE OrderItems oi
    JOIN JSON_TABLE(IFNULL(OrderItemsTableParameter, '[]'), '$[*]' COLUMNS(OrderItemID INT PATH '$.OrderItemID', Quantity INT PATH '$.Quantity',
      DiscountPercentage DOUBLE PATH '$.DiscountPercentage', ProductColorID INT PATH '$.ProductColorID', ProductSizeID INT PATH '$.ProductSizeID',
      TransportationCost DECIMAL(18,4) PATH '$.TransportationCost', HandlingCost DECIMAL(18,4) PATH '$.HandlingCost',
      AdjustedProductPrice DECIMAL(18,4) PATH '$.AdjustedProductPrice', UpdatedTransportationCost DECIMAL(18,4) PATH '$.UpdatedTransportationCost',
      AdditionalTransporationCost DECIMAL(18,4) PATH '$.AdditionalTransporationCost', ShippingFee DECIMAL(18,4) PATH '$.ShippingFee',
      OrderitemCustomFee DECIMAL(18,4) PATH '$.OrderitemCustomFee', ShippingMethod VARCHAR(100) PATH '$.ShippingMethod', Action VARCHAR(20) PATH '$.Action',
      AdjustedCostPrice DECIMAL(18,4) PATH '$.AdjustedCostPrice', ApplyCostPriceToPL VARCHAR(10) PATH '$.ApplyCostPriceToPL')) j ON j.OrderItemID = oi.OrderItemID
    SET oi.isDeleted = IF(j.Action IN ('Delete', '3'), 1, oi.isDeleted), oi.Quantity = IFNULL(j.Quantity, oi.Quantity),
      oi.DiscountPercentage = IFNULL(j.DiscountPercentage, oi.DiscountPercentage), oi.ProductColorID = IFNULL(j.ProductColorID, oi.ProductColorID),
      oi.ProductSizeID = IFNULL(j.ProductSizeID, oi.ProductSizeID), oi.TransportationCost = IFNULL(j.TransportationCost, oi.TransportationCost),
      oi.TransportationHandlingCost = IFNULL(j.HandlingCost, oi.TransportationHandlingCost),
      oi.AdjustedProductPrice = IFNULL(j.AdjustedProductPrice, oi.AdjustedProductPrice),
      oi.UpdatedTransportationCost = IFNULL(j.UpdatedTransportationCost, oi.UpdatedTransportationCost),
      oi.AdditionalTransporationCost = IFNULL(j.AdditionalTransporationCost, oi.AdditionalTransporationCost), oi.ShippingFee = IFNULL(j.ShippingFee, oi.ShippingFee),
      oi.OrderitemCustomFee = IFNULL(j.OrderitemCustomFee, oi.OrderitemCustomFee), oi.ShippingMethod = IFNULL(j.ShippingMethod, oi.ShippingMethod),
      oi.AdjustedCostPrice = IFNULL(j.AdjustedCostPrice, oi.AdjustedCostPrice), oi.OrderitemUpdateDate = NOW()
    WHERE oi.OrderID = OrderID;
    -- a cost price applied to the production line holds for every item on the line
    UPDATE OrderItems x
    JOIN OrderItems oi ON oi.ProductionLineID = x.ProductionLineID AND oi.OrderID = OrderID
    JOIN JSON_TABLE(IFNULL(OrderItemsTableParameter, '[]'), '$[*]' COLUMNS(OrderItemID INT PATH '$.OrderItemID',
      AdjustedCostPrice DECIMAL(18,4) PATH '$.AdjustedCostPrice', ApplyCostPriceToPL VARCHAR(10) PATH '$.ApplyCostPriceToPL')) j ON j.OrderItemID = oi.OrderItemID
    SET x.AdjustedCostPrice = j.AdjustedCostPrice
    WHERE j.ApplyCostPriceToPL IN ('True', 'true', '1') AND j.AdjustedCostPrice IS NOT NULL;

    DELETE x FROM OrderItems_ProductOptions x
    JOIN OrderItems oi ON oi.OrderItemID = x.OrderItemID AND oi.OrderID = OrderID
    JOIN JSON_TABLE(IFNULL(OrderItemsProductPropertiesTableParameter, '[]'), '$[*]' COLUMNS(OrderItemID INT PATH '$.OrderItemID',
      ProductPropertyID INT PATH '$.ProductPropertyID', Action VARCHAR(20) PATH '$.Action')) j
      ON j.OrderItemID = x.OrderItemID AND j.ProductPropertyID = x.ProductPropertyID
    WHERE j.Action IN ('Insert', '1', 'Update', '2', 'Delete', '3');
    INSERT INTO OrderItems_ProductOptions (OrderItemID, ProductPropertyID, ProductOptionID)
    SELECT oi.OrderItemID, j.ProductPropertyID, j.ProductOptionID
    FROM JSON_TABLE(IFNULL(OrderItemsProductPropertiesTableParameter, '[]'), '$[*]' COLUMNS(OrderItemID INT PATH '$.OrderItemID',
      ProductPropertyID INT PATH '$.ProductPropertyID', ProductOptionID INT PATH '$.ProductOptionID', Action VARCHAR(20) PATH '$.Action')) j
    JOIN OrderItems oi ON oi.OrderItemID = j.OrderItemID AND oi.OrderID = OrderID
    WHERE j.Action IN ('Insert', '1', 'Update', '2');

    DROP TEMPORARY TABLE IF EXISTS LogoRows;
    CREATE TEMPORARY TABLE LogoRows AS
    SELECT j.* FROM JSON_TABLE(IFNULL(OrderLogosTableParameter, '[]'), '$[*]' COLUMNS(OrderLogoID INT PATH '$.OrderLogoID', OrderItemID INT PATH '$.OrderItemID',
      NumberOfColors INT PATH '$.NumberOfColors', LogoTypeID INT PATH '$.LogoTypeID', LogoPositionID INT PATH '$.LogoPositionID',
      LogoMaxAreaID INT PATH '$.LogoMaxAreaID', FileName VARCHAR(255) PATH '$.FileName', LogoPositionComment LONGTEXT PATH '$.LogoPositionComment',
      Comment LONGTEXT PATH '$.Comment', UID VARCHAR(36) PATH '$.UID', Action VARCHAR(20) PATH '$.Action')) j
    JOIN OrderItems oi ON oi.OrderItemID = j.OrderItemID AND oi.OrderID = OrderID;
    DELETE lc FROM OrderLogoColors lc JOIN LogoRows r ON r.OrderLogoID = lc.OrderLogoID WHERE r.Action IN ('Delete', '3');
    DELETE l FROM OrderLogos l JOIN LogoRows r ON r.OrderLogoID = l.OrderLogoID AND r.OrderItemID = l.OrderItemID WHERE r.Action IN ('Delete', '3');
    UPDATE OrderLogos l JOIN LogoRows r ON r.OrderLogoID = l.OrderLogoID AND r.OrderItemID = l.OrderItemID
    SET l.NumberOfColors = IFNULL(r.NumberOfColors, l.NumberOfColors), l.LogoTypeID = IFNULL(r.LogoTypeID, l.LogoTypeID), l.LogoPositionID = r.LogoPositionID,
      l.LogoMaxAreaID = r.LogoMaxAreaID, l.FileName = IFNULL(r.FileName, l.FileName), l.LogoPositionComment = r.LogoPositionComment, l.Comment = r.Comment,
      l.UID = r.UID
    WHERE r.Action IN ('Update', '2');
    INSERT INTO OrderLogos (OrderItemID, LogoTypeID, NumberOfColors, LogoPositionID, LogoMaxAreaID, FileName, LogoPositionComment, Comment, UID)
    SELECT r.OrderItemID, r.LogoTypeID, IFNULL(r.NumberOfColors, 0), r.LogoPositionID, r.LogoMaxAreaID, r.FileName, r.LogoPositionComment, r.Comment, r.UID
    FROM LogoRows r WHERE r.Action IN ('Insert', '1');
    DROP TEMPORARY TABLE LogoRows;

    -- a new logo's colours find it by the UID it was sent with
    DROP TEMPORARY TABLE IF EXISTS LogoColorRows;
    CREATE TEMPORARY TABLE LogoColorRows AS
    SELECT j.OrderLogoColorID, l.OrderLogoID, j.Color, j.Action
    FROM JSON_TABLE(IFNULL(OrderLogoColorsTableParameter, '[]'), '$[*]' COLUMNS(OrderLogoColorID INT PATH '$.OrderLogoColorID', OrderLogoID INT PATH '$.OrderLogoID',
      Color VARCHAR(100) PATH '$.Color', ParentUID VARCHAR(36) PATH '$.ParentUID', Action VARCHAR(20) PATH '$.Action')) j
    JOIN OrderLogos l ON l.OrderLogoID = j.OrderLogoID OR (j.OrderLogoID IS NULL AND l.UID = j.ParentUID)
    JOIN OrderItems oi ON oi.OrderItemID = l.OrderItemID AND oi.OrderID = OrderID;
    DELETE lc FROM OrderLogoColors lc JOIN LogoColorRows r ON r.OrderLogoColorID = lc.OrderLogoColorID WHERE r.Action IN ('Delete', '3');
    UPDATE OrderLogoColors lc JOIN LogoColorRows r ON r.OrderLogoColorID = lc.OrderLogoColorID SET lc.Color = r.Color WHERE r.Action IN ('Update', '2');
    INSERT INTO OrderLogoColors (OrderLogoID, Color) SELECT r.OrderLogoID, r.Color FROM LogoColorRows r WHERE r.Action IN ('Insert', '1');
    DROP TEMPORARY TABLE LogoColorRows;
  END IF;

  UPDATE OrderItems oi SET oi.isTransportationCalculated = 1 WHERE oi.OrderID = OrderID AND oi.isDeleted = 0;
  UPDATE Suborders so
  SET so.TransportationCost = (SELECT IFNULL(SUM(IFNULL(oi.UpdatedTransportationCost, oi.TransportationCost)), 0) FROM OrderItems oi
                               WHERE oi.SuborderID = so.SuborderID AND oi.isDeleted = 0)
  WHERE so.OrderID = OrderID;
  SELECT COUNT(*) INTO RETURN_VALUE FROM Orders o WHERE o.OrderID = OrderID AND o.isDeleted = 0;
END //

CREATE PROCEDURE GetOrdersProfit(IN CustomerID INT, IN OrderPlacedFromDate DATETIME, IN OrderPlacedToDate DATETIME, IN DistributorUserID INT,
  IN ExcludeISPs BOOLEAN, IN ExcludeInternalOrders BOOLEAN, IN excludePPs BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  -- the items counted: without the internal stock products (ISPs) or the produced products (PPs) where asked, and only the products
  -- of a distributor's product roles where one is given; an order is counted with the items left
  DROP TEMPORARY TABLE IF EXISTS SelectedOrderItems;
  CREATE TEMPORARY TABLE SelectedOrderItems (OrderItemID INT PRIMARY KEY, OrderID INT NOT NULL, LanguageCode VARCHAR(10));
  INSERT INTO SelectedOrderItems
  SELECT oi.OrderItemID, o.OrderID, o.LanguageCode
  FROM Orders o JOIN Customers c ON c.CustomerID = o.CustomerID
  JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0
  JOIN Products p ON p.ProductID = oi.ProductID
  WHERE o.isDeleted = 0 AND o.isAuthorized = 1
    AND (CustomerID IS NULL OR o.CustomerID = CustomerID OR c.ParentCustomerID = CustomerID)
    AND (OrderPlacedFromDate IS NULL OR o.OrderCreationDate >= OrderPlacedFromDate)
    AND (OrderPlacedToDate IS NULL OR o.OrderCreationDate <= OrderPlacedToDate)
    AND (IFNULL(ExcludeInternalOrders, 0) = 0 OR o.isInternalOrder = 0)
    AND (IFNULL(ExcludeISPs, 0) = 0 OR p.isInternalStockProduct = 0)
    AND (IFNULL(excludePPs, 0) = 0 OR p.isInternalStockProduct = 1)
    AND (DistributorUserID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductRoles pr JOIN Users_ProductRoles ur ON ur.ProductRoleID = pr.ProductRoleID
                                              WHERE pr.ProductID = oi.ProductID AND ur.UserID = DistributorUserID));
  DROP TEMPORARY TABLE IF EXISTS SelectedOrders;
  CREATE TEMPORARY TABLE SelectedOrders (OrderID INT PRIMARY KEY);
  INSERT INTO SelectedOrders SELECT DISTINCT s.OrderID FROM SelectedOrderItems s;
  CALL GetOrdersSelected(NULL, NULL, RETURN_VALUE);
  -- ProductAdditionalCosts, ProductAdditionalCostsOptions, ProductGovernmentalCosts, OrderLogos, OrderLogoColors
  CALL SelectOrderItemsAdditionalCosts();
  CALL SelectOrderItemsGovernmentalCosts();
  CALL SelectOrderItemsLogos(TRUE);
  SELECT s.OrderID, s.OrderItemID, pl.ProductionLineID, pl.ProductionDate, pl.DeliveryDate, pl.DiscountPercentage
  FROM SelectedOrderItems s JOIN OrderItems oi ON oi.OrderItemID = s.OrderItemID
  JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID;
  -- ProductionLinePrices, ProductionLinePrintPrices, ProductionLinePriceSupplierProfits, ProductionLinePriceEvraFenCommissions, ProductionLinePriceCustomerFees
  CALL SelectOrderItemsPrices();
  -- SupplierProfit, SupplierProfitRates, EvraFenCommission, EvraFenCommissionRates, CustomerFee, CustomerFeeRates
  CALL SelectOrderItemsRates();
  SELECT l.CurrencyExchangeRateListID, l.ValidFrom, l.ValidTo, l.CustomerID FROM CurrencyExchangeRateLists l ORDER BY l.ValidFrom;
  SELECT r.CurrencyExchangeRateID, r.CurrencyExchangeRateListID, r.CurrencyID, cu.Code AS CurrencyCode, r.ExchangeRate
  FROM CurrencyExchangeRates r LEFT JOIN Currencies cu ON cu.CurrencyID = r.CurrencyID;
  DROP TEMPORARY TABLE SelectedOrderItems;
  DROP TEMPORARY TABLE SelectedOrders;
END //

-- the other order items on an order item's production line, with the price of a piece before and after the item joined the line (GetPriceDropStatus)
CREATE PROCEDURE GetPriceDropStatus(IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLine INT;
  DECLARE vQuantity INT;
  DECLARE vTotal INT;
  SELECT oi.ProductionLineID, oi.Quantity INTO vLine, vQuantity FROM OrderItems oi WHERE oi.OrderItemID = OrderItemID;
  SET vTotal = (SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = vLine AND x.isDeleted = 0);
  DROP TEMPORARY TABLE IF EXISTS PriceDropItems;
  CREATE TEMPORARY TABLE PriceDropItems AS
  SELECT oi.OrderItemID, oi.OrderID FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0 AND o.isAuthorized = 1
  WHERE oi.ProductionLineID = vLine AND oi.OrderItemID <> OrderItemID AND oi.isDeleted = 0;
  SELECT oi.OrderItemID, o.OrderID, o.OrderIdManual, o.OrderCreationDate, o.CustomerID, c.ParentCustomerID, c.Name AS CustomerName, c.ContactEmail AS CustomerEmail,
    o.UserID, u.Name AS UserName, u.Email AS UserEmail, o.LanguageCode, o.LanguageCode AS UserLanguage, cu.Code AS Currency,
    oi.ProductID, pn.PropertyValue AS ProductName, oi.Quantity, vQuantity AS LastQuantity, vTotal AS TotalOrderedQuantity,
    vTotal AS ProductionLineOrderedQuantityForFixedLogoProducts, p.FixedLogoTypeID, p.FixedNumberOfColors,
    ProductionLineUnitPrice(vLine, vTotal - vQuantity) AS OldPrice, ProductionLineUnitPrice(vLine, vTotal) AS NewPrice
  FROM PriceDropItems d
  JOIN OrderItems oi ON oi.OrderItemID = d.OrderItemID
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  JOIN Products p ON p.ProductID = oi.ProductID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Currencies cu ON cu.CurrencyID = o.CurrencyID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(o.LanguageCode, 'en'))
  ORDER BY oi.OrderItemID;
  SELECT p.ProductID, sp.Name, pl.ProductionDate, pl.DeliveryDate, o.CustomerID, p.SupplierID, p.ProductIdManual, IFNULL(p.ImageName, '') AS ProductImageName
  FROM ProductionLines pl
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  JOIN (SELECT DISTINCT x.CustomerID FROM PriceDropItems d JOIN Orders x ON x.OrderID = d.OrderID) o
  WHERE pl.ProductionLineID = vLine;
  DROP TEMPORARY TABLE IF EXISTS SelectedOrderItems;
  CREATE TEMPORARY TABLE SelectedOrderItems (OrderItemID INT PRIMARY KEY, OrderID INT NOT NULL, LanguageCode VARCHAR(10));
  INSERT INTO SelectedOrderItems
  SELECT d.OrderItemID, d.OrderID, o.LanguageCode FROM PriceDropItems d JOIN Orders o ON o.OrderID = d.OrderID;
  -- OrdersWithBudget: the orders paid from a user budget, whose budget the lower price changes
  SELECT DISTINCT d.OrderID FROM PriceDropItems d JOIN Orders o ON o.OrderID = d.OrderID WHERE o.UserBudgetID IS NOT NULL;
  -- OrderLogos
  CALL SelectOrderItemsLogos(FALSE);
  -- ProductionLinePrices, ProductionLinePrintPrices, ProductionLinePriceSupplierProfits, ProductionLinePriceEvraFenCommissions, ProductionLinePriceCustomerFees
  CALL SelectOrderItemsPrices();
  -- SupplierProfit, SupplierProfitRates, EvraFenCommission, EvraFenCommissionRates, CustomerFee, CustomerFeeRates
  CALL SelectOrderItemsRates();
  DROP TEMPORARY TABLE SelectedOrderItems;
  DROP TEMPORARY TABLE PriceDropItems;
END //

-- the buyers who ordered below the minimum production quantity of an order item's production line, and their web shops, once the line reaches it;
-- each is told once (GetMPQStatus)
CREATE PROCEDURE GetMPQStatus(IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLine INT;
  DECLARE vMPQ INT;
  DECLARE vTotal INT;
  SELECT oi.ProductionLineID, p.MinimumProductionOrder INTO vLine, vMPQ FROM OrderItems oi JOIN Products p ON p.ProductID = oi.ProductID WHERE oi.OrderItemID = OrderItemID;
  SET vTotal = (SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = vLine AND x.isDeleted = 0);
  DROP TEMPORARY TABLE IF EXISTS MPQItems;
  CREATE TEMPORARY TABLE MPQItems AS
  SELECT oi.OrderItemID FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
  WHERE oi.ProductionLineID = vLine AND oi.isDeleted = 0 AND oi.isPlacedBelowMPQ = 1 AND IFNULL(oi.MPQNotificationSent, 0) = 0 AND vTotal >= vMPQ;
  SELECT u.Email AS UserEmail, oi.Quantity, o.OrderID, c.Name AS CustomerName, o.CustomerID, u.Name AS UserName, o.LanguageCode,
    pn.PropertyValue AS ProductName, o.OrderIdManual AS OrderNumber, c.ContactEmail AS CustomerEmail, vTotal AS TotalOrderedQuantity
  FROM MPQItems m
  JOIN OrderItems oi ON oi.OrderItemID = m.OrderItemID
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(o.LanguageCode, 'en'))
  ORDER BY oi.OrderItemID;
  SELECT p.ProductID, sp.Name, pl.ProductionDate, pl.DeliveryDate
  FROM ProductionLines pl
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  WHERE pl.ProductionLineID = vLine AND EXISTS (SELECT 1 FROM MPQItems);
  UPDATE OrderItems oi JOIN MPQItems m ON m.OrderItemID = oi.OrderItemID SET oi.MPQNotificationSent = 1;
  DROP TEMPORARY TABLE MPQItems;
END //

-- the products of an order whose stock balance is at or below their alert level, with the order's web shop (GetStockAlertsByOrderID)
CREATE PROCEDURE GetStockAlertsByOrderID(IN OrderID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT DISTINCT p.ProductID, p.SupplierID, p.ProductIdManual, ProductText(p.ProductID, 'Products', o.LanguageCode, 'ProductName', NULL) AS ProductName,
    IFNULL(p.ImageName, '') AS ImageName, IFNULL(p.StockBalance, 0) AS StockValue, p.StockBalanceAlert,
    ProductIsPublished(p.ProductID, o.CustomerID) AS IsPublished,
    CASE WHEN p.DiscontinuedDate IS NOT NULL THEN DATEDIFF(p.DiscontinuedDate, NOW()) END AS ExpiresInDays, 1 AS AlertType,
    o.CustomerID, c.ContactEmail AS CustomerContactEmail, c.Name AS CustomerName, c.ContactNumber AS CustomerContactNumber, c.ImageName AS CustomerImageName,
    IFNULL((SELECT t.Main FROM CustomerThemes t WHERE t.CustomerID = o.CustomerID ORDER BY t.ThemeID LIMIT 1), '') AS CustomerTheme,
    c.SalesEmail AS CustomerSalesEmail, c.SupportEmail AS CustomerSupportEmail
  FROM Orders o
  JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0
  JOIN Products p ON p.ProductID = oi.ProductID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  WHERE o.OrderID = OrderID AND p.StockBalance <= p.StockBalanceAlert;
END //

DELIMITER ;
