-- Procedures of the invoices, credit notes and reports: invoices by order, suborder, number and id, their deletion,
-- the order details a new invoice is calculated from, and the production line export.
DELIMITER //

-- the invoices of an order (or of the orders listed in OrderIDs); InvoiceType may name several types, separated by |
CREATE PROCEDURE GetInvoicesByOrder(IN OrderID INT, IN OrderIDs LONGTEXT, IN InvoiceType VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.OrderItemID, i.InvoiceType, i.InvoiceTypeID, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails,
    i.isShipmentInvoice, i.isSentToUser, i.DispatchDate, i.CreationDate AS InvoiceCreationDate, o.OrderIdManual AS OrderNumber, o.CustomerID,
    IFNULL(c.PaymentTermsNumberOfDays, 0) AS PaymentTermsNumberOfDays, c.ChangeDeliveryDateText
  FROM Invoices i LEFT JOIN Orders o ON o.OrderID = i.OrderID LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
  WHERE (i.OrderID = OrderID OR i.OrderID IN (SELECT j.OrderID FROM JSON_TABLE(IFNULL(OrderIDs, '[]'), '$[*]' COLUMNS(OrderID INT PATH '$.OrderID')) j))
    AND (InvoiceType IS NULL OR FIND_IN_SET(i.InvoiceType, REPLACE(InvoiceType, '|', ',')) > 0)
  ORDER BY i.InvoiceID;
END //

CREATE PROCEDURE GetInvoicesBySubOrder(IN SubOrderID INT, IN InvoiceType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.isShipmentInvoice,
    i.CreationDate AS InvoiceCreationDate, o.OrderIdManual AS OrderNumber
  FROM Invoices i LEFT JOIN Orders o ON o.OrderID = i.OrderID
  WHERE i.SubOrderID = SubOrderID AND i.InvoiceType = InvoiceType
  ORDER BY i.InvoiceID;
END //

CREATE PROCEDURE GetInvoiceByID(IN InvoiceID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.OrderItemID, i.InvoiceType, i.InvoiceTypeID, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails,
    i.isShipmentInvoice, i.isSentToUser, i.DispatchDate, i.CreationDate AS InvoiceCreationDate, o.OrderIdManual AS OrderNumber,
    IFNULL(c.PaymentTermsNumberOfDays, 0) AS PaymentTermsNumberOfDays, c.ChangeDeliveryDateText
  FROM Invoices i LEFT JOIN Orders o ON o.OrderID = i.OrderID LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
  WHERE i.InvoiceID = InvoiceID;
END //

CREATE PROCEDURE GetInvoiceByNumber(IN InvoiceNumber VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CreationDate AS InvoiceCreationDate
  FROM Invoices i WHERE i.InvoiceNumber = InvoiceNumber;
END //

CREATE PROCEDURE DeleteInvoice(IN InvoiceID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE i FROM Invoices i WHERE i.InvoiceID = InvoiceID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE GetSupplierIDsByProductIDs(IN ProductIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID, p.SupplierID FROM Products p
  WHERE p.ProductID IN (SELECT j.ProductID FROM JSON_TABLE(ProductIDs, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j);
END //

-- the order, whether it has been invoiced yet, and its earlier invoices (of the type asked for, else invoices)
CREATE PROCEDURE GetOrderDetailsforInvoice(IN OrderID INT, IN InvoiceType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vFirstInvoice BOOLEAN;
  SET vFirstInvoice = NOT EXISTS (SELECT 1 FROM Invoices i WHERE i.OrderID = OrderID AND i.InvoiceType = IFNULL(InvoiceType, 'INVOICE'));
  SELECT o.OrderID, o.LanguageCode, vFirstInvoice AS FirstInvoice FROM Orders o WHERE o.OrderID = OrderID;
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails
  FROM Invoices i WHERE i.OrderID = OrderID AND i.InvoiceType = IFNULL(InvoiceType, 'INVOICE') ORDER BY i.InvoiceID;
END //

-- the production line with its order items, their states and what was chosen on them, of the logged-in shop's orders
-- (all orders for the platform's shop, CustomerID 0), for the production line export
CREATE PROCEDURE GetProductionLineExportData(IN ProductionLineID INT, IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  CREATE TEMPORARY TABLE ExportItems AS
    SELECT oi.OrderItemID FROM OrderItems oi
    JOIN Orders o ON o.OrderID = oi.OrderID
    JOIN Customers c ON c.CustomerID = o.CustomerID
    WHERE oi.ProductionLineID = ProductionLineID AND oi.isDeleted = 0 AND o.isDeleted = 0
      AND (LoggedInCustomerID = 0 OR o.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID);

  SELECT pl.ProductionLineID, pl.ProductionDate, pl.DeliveryDate FROM ProductionLines pl WHERE pl.ProductionLineID = ProductionLineID;

  SELECT oi.ProductionLineID, oi.ProductID, oi.OrderItemID, oi.OrderID, o.OrderIdManual, o.CustomerID,
    o.InvoiceRecipient, o.UserCompanyName AS InvoiceCompanyName, ic.Name AS InvoiceCountryName,
    o.DeliveryRecipient, o.DeliveryCompanyName, dc.Name AS DeliveryCountryName,
    p.ProductIdManual, oi.Quantity, ptt.Name AS PaymentType, oi.AdjustedProductPrice AS Price, cu.Code AS CurrencyCode,
    oi.TransportationCost, oi.UpdatedTransportationCost, oi.AdditionalTransporationCost, oi.OrderitemCustomFee AS OrderItemCustomFee, oi.ShippingFee
  FROM ExportItems e
  JOIN OrderItems oi ON oi.OrderItemID = e.OrderItemID
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Products p ON p.ProductID = oi.ProductID
  LEFT JOIN Countries ic ON ic.Alpha2Code = o.InvoiceCountry
  LEFT JOIN Countries dc ON dc.Alpha2Code = o.DeliveryCountry
  LEFT JOIN Currencies cu ON cu.CurrencyID = o.CurrencyID
  LEFT JOIN Languages l ON l.Code = 'en'
  LEFT JOIN PaymentTypeTranslations ptt ON ptt.PaymentTypeID = o.PaymentTypeID AND ptt.LanguageID = l.LanguageID
  ORDER BY oi.OrderID, oi.OrderItemID;

  SELECT ois.OrderItemID, ois.OrderItemStateID, st.isAutomatic, ois.isDeleted, st.Name AS StateName, st.Code AS StateCode,
    ois.Properties, ois.StartTime, ois.UpdateTime, ois.EndTime
  FROM ExportItems e
  JOIN OrderItems_OrderItemStates ois ON ois.OrderItemID = e.OrderItemID
  JOIN OrderItemStates st ON st.OrderItemStateID = ois.OrderItemStateID
  ORDER BY ois.StartTime, st.OrderItemStateID;
  -- OrderItemStateOptions, ProductAdditionalCosts, ProductAdditionalCostsOptions, ProductProperties, ProductOptions, OrderLogos
  SELECT e.OrderItemID, 0 AS OrderItemStateID FROM ExportItems e WHERE FALSE;
  SELECT e.OrderItemID, '' AS ProductAdditionalCostName FROM ExportItems e WHERE FALSE;
  SELECT e.OrderItemID FROM ExportItems e WHERE FALSE;
  SELECT e.OrderItemID, 0 AS ProductPropertyID, '' AS ProductPropertyName FROM ExportItems e WHERE FALSE;
  SELECT e.OrderItemID, 0 AS ProductPropertyID, '' AS ProductOptionName FROM ExportItems e WHERE FALSE;
  SELECT e.OrderItemID, '' AS PrintPriceDescription, '' AS LogoPositionDescription, '' AS LogoMaxAreaDescription FROM ExportItems e WHERE FALSE;

  DROP TEMPORARY TABLE ExportItems;
END //

DELIMITER ;
