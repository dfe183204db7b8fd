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
    o.OrderIdManual AS OrderNumber, c.PaymentTermsNumberOfDays, c.ChangeDeliveryDateText
  FROM JSON_TABLE(invoicesNumbers, '$[*]' COLUMNS(InvoiceNumber VARCHAR(100) PATH '$.InvoiceNumber')) n
  JOIN Invoices i ON i.InvoiceNumber = n.InvoiceNumber
  LEFT JOIN Orders o ON o.OrderID = i.OrderID
  LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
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
