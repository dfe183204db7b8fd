-- Procedures of the warehouse integration: products queued for the logistics vendors' warehouses, purchase orders
-- (delivery notes received into a warehouse) and sales orders (delivery notes dispatched from a warehouse).
DELIMITER //

CREATE PROCEDURE GetLogisticVendorQueuedProducts(IN LogisticVendorId INT, IN CustomerId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductToWarehouseId, p.ProductId, p.CustomerId, p.WarehouseId, p.ProductDeliveryStatus
  FROM ProductsToWarehouseDeliveryStatus p
  JOIN Warehouses w ON w.WarehouseID = p.WarehouseId
  WHERE w.LogisticsVendorID = LogisticVendorId
    AND p.ProductDeliveryStatus IN (1, 2)
    AND (CustomerId IS NULL OR p.CustomerId = CustomerId)
  ORDER BY p.ProductToWarehouseId;
END //

CREATE PROCEDURE GetProductsToWarehouseStatus(IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductToWarehouseId, p.ProductId, p.CustomerId, p.WarehouseId, p.ProductDeliveryStatus
  FROM ProductsToWarehouseDeliveryStatus p
  WHERE p.ProductId = ProductID
  ORDER BY p.ProductToWarehouseId DESC;
END //

CREATE PROCEDURE WarehouseIntegrationGetCustomerWarehouseProducts(IN CustormerId INT, IN WarehouseId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT DISTINCT p.ProductId
  FROM ProductsToWarehouseDeliveryStatus p
  WHERE p.CustomerId = CustormerId AND p.WarehouseId = WarehouseId
  ORDER BY p.ProductId;
END //

CREATE PROCEDURE WarehouseIntegrationGetPOByDNNumber(IN DeliveryNoteNumber VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SELECT q.Id, q.DeliveryNoteId, q.DeliveryNoteNumber, q.WarehouseDocumentId, q.SupplierOrderNumber, q.CustomerId, q.WarehouseId,
    q.State, q.FaultResults, q.PurchaseOrderItemResultQuanties, q.ProductsProductionToIspMap
  FROM WarehouseIntegrationPurchaseOrderQueue q
  WHERE q.DeliveryNoteNumber = DeliveryNoteNumber;
END //

CREATE PROCEDURE WarehouseIntegrationGetPOByState(IN State INT, IN CustomerId INT, IN WarehouseId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT q.Id, q.DeliveryNoteId, q.DeliveryNoteNumber, q.WarehouseDocumentId, q.SupplierOrderNumber, q.CustomerId, q.WarehouseId,
    q.State, q.FaultResults, q.PurchaseOrderItemResultQuanties, q.ProductsProductionToIspMap
  FROM WarehouseIntegrationPurchaseOrderQueue q
  WHERE q.State = State AND q.CustomerId = CustomerId AND q.WarehouseId = WarehouseId
  ORDER BY q.Id;
END //

CREATE PROCEDURE WarehouseIntegrationGetPOBySentAndReadyState(IN CustomerId INT, IN WarehouseId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT q.Id, q.DeliveryNoteId, q.DeliveryNoteNumber, q.WarehouseDocumentId, q.SupplierOrderNumber, q.CustomerId, q.WarehouseId,
    q.State, q.FaultResults, q.PurchaseOrderItemResultQuanties, q.ProductsProductionToIspMap
  FROM WarehouseIntegrationPurchaseOrderQueue q
  WHERE q.State IN (2, 8) AND q.CustomerId = CustomerId AND q.WarehouseId = WarehouseId
  ORDER BY q.Id;
END //

CREATE PROCEDURE WarehouseIntegrationUpdatePOState(IN DeliveryNoteNumber VARCHAR(100), IN State INT, IN WarehouseDocumentId VARCHAR(100),
  IN FaultResults LONGTEXT, IN PurchaseOrderItemResultQuanties LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE WarehouseIntegrationPurchaseOrderQueue q
  SET q.State = State, q.WarehouseDocumentId = IFNULL(WarehouseDocumentId, q.WarehouseDocumentId),
    q.FaultResults = FaultResults, q.PurchaseOrderItemResultQuanties = PurchaseOrderItemResultQuanties
  WHERE q.DeliveryNoteNumber = DeliveryNoteNumber;
END //

CREATE PROCEDURE WarehouseIntegrationGetSOByDNNumber(IN DeliveryNoteNumber VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SELECT q.Id, q.DeliveryNoteId, q.DeliveryNoteNumber, q.DispatchDate, q.WarehouseDocumentId, q.ProformaInvoiceId, q.ProformaInvoiceNumber,
    q.CustomerId, q.WarehouseId, q.MasterTrackingInfo, q.State, q.FaultResults, q.SalesOrderItemResultQuanties
  FROM WarehouseIntegrationSalesOrderQueue q
  WHERE q.DeliveryNoteNumber = DeliveryNoteNumber;
END //

CREATE PROCEDURE WarehouseIntegrationGetSOByState(IN State INT, IN CustomerId INT, IN WarehouseId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT q.Id, q.DeliveryNoteId, q.DeliveryNoteNumber, q.DispatchDate, q.WarehouseDocumentId, q.ProformaInvoiceId, q.ProformaInvoiceNumber,
    q.CustomerId, q.WarehouseId, q.MasterTrackingInfo, q.State, q.FaultResults, q.SalesOrderItemResultQuanties
  FROM WarehouseIntegrationSalesOrderQueue q
  WHERE q.State = State AND q.CustomerId = CustomerId AND q.WarehouseId = WarehouseId
  ORDER BY q.Id;
END //

CREATE PROCEDURE WarehouseIntegrationUpdateSOState(IN DeliveryNoteNumber VARCHAR(100), IN State INT, IN WarehouseDocumentId VARCHAR(100),
  IN MasterTrackingInfo LONGTEXT, IN FaultResults LONGTEXT, IN SalesOrderItemResultQuanties LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE WarehouseIntegrationSalesOrderQueue q
  SET q.State = State, q.WarehouseDocumentId = IFNULL(WarehouseDocumentId, q.WarehouseDocumentId), q.MasterTrackingInfo = MasterTrackingInfo,
    q.FaultResults = FaultResults, q.SalesOrderItemResultQuanties = SalesOrderItemResultQuanties
  WHERE q.DeliveryNoteNumber = DeliveryNoteNumber;
END //

CREATE PROCEDURE GetInvoicesByNumbers(IN invoicesNumbers LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.InvoiceTypeID, i.CreationDate AS InvoiceCreationDate, i.InvoiceNumber, i.OrderID, i.InvoiceData,
    o.OrderIdManual AS OrderNumber, CAST(NULL AS CHAR) AS PaymentTermsNumberOfDays, CAST(NULL AS CHAR) AS ChangeDeliveryDateText
  FROM JSON_TABLE(invoicesNumbers, '$[*]' COLUMNS(InvoiceNumber VARCHAR(100) PATH '$.InvoiceNumber')) n
  JOIN Invoices i ON i.InvoiceNumber = n.InvoiceNumber
  LEFT JOIN Orders o ON o.OrderID = i.OrderID
  ORDER BY i.InvoiceID;
END //

CREATE PROCEDURE GetGeoAreaForCountry(IN CountryCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CountryID, c.Alpha2Code, g.AreaId
  FROM Countries c
  JOIN GeoAreas_Countries g ON g.CountryID = c.CountryID
  WHERE c.Alpha2Code = CountryCode;
END //

-- Procedures of other areas that these jobs call; each is made here only when its own area has not made it.

CREATE PROCEDURE IF NOT EXISTS GetInvoiceByID(IN InvoiceID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CreationDate
  FROM Invoices i
  WHERE i.InvoiceID = InvoiceID;
END //

CREATE PROCEDURE IF NOT EXISTS getOrderItemStates(IN LanguageCode VARCHAR(10), IN OrderItemId INT, IN RoleCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT ois.OrderItemID, ois.OrderItemStateID, st.isAutomatic, ois.isDeleted, st.Code AS StateCode, ois.Properties,
    ois.StartTime, ois.UpdateTime, ois.EndTime
  FROM OrderItems_OrderItemStates ois
  JOIN OrderItemStates st ON st.OrderItemStateID = ois.OrderItemStateID
  WHERE ois.OrderItemID = OrderItemId
  ORDER BY ois.StartTime, ois.OrderItemStateID;
  SELECT t.ObjectID, l.Code AS LanguageCode, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'OrderItemStates'
    AND t.ObjectID IN (SELECT ois.OrderItemStateID FROM OrderItems_OrderItemStates ois WHERE ois.OrderItemID = OrderItemId);
  SELECT st.OrderItemStateID FROM OrderItemStates st WHERE FALSE;
END //

CREATE PROCEDURE IF NOT EXISTS enterOrderItemState(IN OrderItemID INT, IN OrderItemStateID INT, IN Properties LONGTEXT, IN OrderItemStateOptionCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES (OrderItemID, OrderItemStateID, Properties)
  ON DUPLICATE KEY UPDATE Properties = VALUES(Properties), UpdateTime = NOW();
  SELECT oi.OrderID FROM OrderItems oi WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE IF NOT EXISTS GetProducts(IN ProductID INT, IN Admin BOOLEAN, IN Deleted BOOLEAN, IN Invisible BOOLEAN, IN LanguageCode VARCHAR(10),
  IN CurrencyID INT, IN CustomerID INT, IN UserID INT, IN FilterBatchProducts BOOLEAN, IN IsWebshop BOOLEAN, IN OrderByName BOOLEAN,
  IN SalesPrices BOOLEAN, IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE yes BOOLEAN DEFAULT TRUE;
  DECLARE no BOOLEAN DEFAULT FALSE;
  SELECT p.ProductID, p.SupplierID, s.Name AS SupplierName, NULL AS SupplierQualityLevel, NULL AS ProductGroupID, NULL AS ProductGroupName,
    p.ProductIdManual, NULL AS OriginalProductID, p.ParentProductID, pp.ProductIdManual AS ParentProductIdManual, p.StockParentProductID,
    sp.ProductIdManual AS StockParentProductIdManual, NULL AS StockParentProductDiscontinuedDate, NULL AS ProductionProductID,
    NULL AS ProductionProductIdManual, p.ProductBatchID, NULL AS UndersupplierID, NULL AS UndersupplierProductID, yes AS VisibleOnEvraFen,
    p.MinimumOrder, NULL AS MinimumProductionOrder, p.DeliveryWeeksFrom, p.DeliveryWeeksTo, IFNULL(p.ImageName, '') AS ImageName,
    NULL AS LinkToVideo, NULL AS PiecesPerUnit, no AS FixedUnits, CAST(NULL AS DOUBLE) AS UnitWeight, CAST(NULL AS DOUBLE) AS UnitHeight,
    CAST(NULL AS DOUBLE) AS UnitWidth, CAST(NULL AS DOUBLE) AS UnitDepth, CAST(NULL AS DOUBLE) AS UnitDiameter, NULL AS UnitsPerCarton,
    CAST(NULL AS DOUBLE) AS CartonWeight, CAST(NULL AS DOUBLE) AS CartonHeight, CAST(NULL AS DOUBLE) AS CartonWidth,
    CAST(NULL AS DOUBLE) AS CartonDepth, NULL AS UnitsOnPallet, cu.CurrencyID AS RequestedCurrencyID,
    cu.CurrencyID AS RequestedPrintPricesCurrencyID, cu.Code AS CurrencyCode, cu.Symbol AS CurrencySymbol, NULL AS VisibleDate,
    NULL AS DiscontinuedDate, NULL AS UpdateReminderDate, no AS AllowOrderSketch, NULL AS SketchPrice, 0 AS isLogoDisabled,
    0 AS isSampleWithoutLogoDisabled, 0 AS isSampleWithLogoDisabled, no AS AllowOrderSampleWithoutLogo, NULL AS SampleWithoutLogoPrice,
    NULL AS SampleWithoutLogoDeliveryDays, no AS AllowOrderSampleWithLogo, NULL AS SampleWithLogoPrice, NULL AS SampleWithLogoDeliveryDays,
    NULL AS InspectionFee, p.isInternalStockProduct, p.StockBalance, NULL AS StockBalanceAlert, NULL AS OnStockFromDate,
    NULL AS NextShipmentDate, NULL AS NextShipmentStockBalance, NULL AS ProductNewEndDate, NULL AS ProductFeaturedEndDate,
    NULL AS ProductHotDealEndDate, NULL AS ProductDiscountEndDate, NULL AS ProductDiscountPercentage, NULL AS ChristmasGiftEndDate,
    NULL AS ExpressDeliveryEndDate, NULL AS NewsEndDate, NULL AS SpecialOffersEndDate, no AS isIndexedBySearchEngines,
    0 AS ProductUnitID, '' AS ProductUnitName, p.CreationDate, NULL AS CreatedByUserID, NULL AS CreatedByUserName,
    NULL AS CreatedByCustomerID, NULL AS LastUpdateDate, NULL AS LastUpdatedByUserID, NULL AS LastUpdatedByUserName,
    0 AS TotalLikedQuantity, 0 AS TotalNumberOfLikes, CAST(NULL AS DOUBLE) AS AverageProductReviewRank,
    CAST(NULL AS DOUBLE) AS AverageSupplierReviewRank, p.isDeleted, no AS DisablePrices, no AS isExpressOrderEnabled,
    no AS isTransportationFree, no AS DisableTransportationCostCalculation, no AS isTransportationHandlingCostFree,
    '' AS TransportationOriginCountryCode, '' AS TransportationOriginCountryName, no AS isVolumeItem,
    NULL AS PriorityProductProductionLineID, NULL AS PriorityProductProductionDate, NULL AS PriorityProductDeliveryDate,
    NULL AS LockedProductProductionLineID, NULL AS LockedProductProductionDate, NULL AS LockedProductDeliveryDate,
    CAST(NULL AS DOUBLE) AS VATPercentage, NULL AS DefaultLogoTypeID, NULL AS DefaultLogoPositionID, NULL AS DefaultLogoMaxAreaID,
    p.isMarketingProduct, NULL AS HSCode, p.WarehouseID, NULL AS SupplierFamilyCode, NULL AS SupplierProductBrand, NULL AS SupplierIntraCode,
    NULL AS CountryOfOrigin, no AS DisablePriceDropNotification, pp.StockBalance AS ParentStockBalance, NULL AS ParentOnStockFromDate,
    sp.StockBalance AS StockParentStockBalance, NULL AS StockParentOnStockFromDate, NULL AS TreatDeliveryWeeksAsDaysForISPs,
    yes AS IsEditable, p.BarCode, NULL AS ISPCount, NULL AS ISPProductID, 0 AS OpenbookBasedSupplierID, 0 AS MRP
  FROM Products p
  LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
  LEFT JOIN Products pp ON pp.ProductID = p.ParentProductID
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  LEFT JOIN Currencies cu ON cu.CurrencyID = IFNULL(CurrencyID, (SELECT d.CurrencyID FROM Currencies d WHERE d.IsDefault = 1 LIMIT 1))
  WHERE p.ProductID = ProductID AND (IFNULL(Deleted, 0) = 1 OR p.isDeleted = 0);
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT t.ObjectID AS ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID;
  SELECT t.ObjectID AS ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
  SELECT p.ProductID FROM Products p WHERE FALSE;
END //

CREATE PROCEDURE IF NOT EXISTS UpdateSupplierProducts(IN ProductTableParameter LONGTEXT, IN FutureStockTableParameter LONGTEXT,
  IN FutureStockTranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Products p
  JOIN JSON_TABLE(ProductTableParameter, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID', StockBalance INT PATH '$.StockBalance',
    Action VARCHAR(20) PATH '$.Action')) t ON t.ProductID = p.ProductID
  SET p.StockBalance = t.StockBalance
  WHERE t.Action = 'update';
  SET RETURN_VALUE = 0;
END //

DELIMITER ;
