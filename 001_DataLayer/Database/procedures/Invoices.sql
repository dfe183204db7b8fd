-- Procedures of the invoices, credit notes and reports: invoices by suborder and by number, and the production line export
-- (invoices by order and by id, their deletion and the order details of a new invoice are in OrderItemStates.sql).
DELIMITER //

CREATE PROCEDURE GetInvoicesBySubOrder(IN SubOrderID INT, IN InvoiceType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.isShipmentInvoice,
    i.CreationDate AS InvoiceCreationDate, o.OrderIdManual AS OrderNumber
  FROM Invoices i LEFT JOIN Orders o ON o.OrderID = i.OrderID
  WHERE i.SubOrderID = SubOrderID AND i.InvoiceType = InvoiceType
  ORDER BY i.InvoiceID;
END //

CREATE PROCEDURE GetInvoiceByNumber(IN InvoiceNumber VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CreationDate AS InvoiceCreationDate
  FROM Invoices i WHERE i.InvoiceNumber = InvoiceNumber;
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
    p.ProductIdManual, oi.Quantity, ptt.Name AS PaymentType, IFNULL(oi.AdjustedProductPrice, (SELECT plp.Price FROM ProductionLinePrices plp WHERE plp.ProductionLineID = oi.ProductionLineID AND (SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0) BETWEEN plp.MinimumQuantity AND plp.MaximumQuantity LIMIT 1)) AS Price, cu.Code AS CurrencyCode,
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
  DROP TEMPORARY TABLE IF EXISTS SelectedOrderItems;
  CREATE TEMPORARY TABLE SelectedOrderItems (OrderItemID INT PRIMARY KEY, OrderID INT NOT NULL, LanguageCode VARCHAR(10));
  INSERT INTO SelectedOrderItems
  SELECT e.OrderItemID, oi.OrderID, o.LanguageCode FROM ExportItems e JOIN OrderItems oi ON oi.OrderItemID = e.OrderItemID JOIN Orders o ON o.OrderID = oi.OrderID;
  -- OrderItemStateOptions, ProductAdditionalCosts, ProductAdditionalCostsOptions, ProductProperties, ProductOptions, OrderLogos
  CALL SelectOrderItemsStateOptions();
  CALL SelectOrderItemsAdditionalCosts();
  CALL SelectOrderItemsProperties();
  CALL SelectOrderItemsLogos(FALSE);
  DROP TEMPORARY TABLE SelectedOrderItems;

  DROP TEMPORARY TABLE ExportItems;
END //

DELIMITER ;
