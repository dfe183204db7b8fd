-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

-- Orders (issue 14): no route places an order, so the orders the order routes work on are seeded here (S1405, S1406, S1409 and S1411..S1413 not yet authorised),
-- with the customer, user, supplier, product and production line they belong to.
INSERT INTO OrderStatuses (OrderStatusID, Code) VALUES (1, 'PROFORMA_INVOICE'), (2, 'ORDER_PLACED'), (3, 'ORDER_COMPLETED');

INSERT INTO PaymentAuthorizationStatuses (PaymentAuthorizationStatusID, Code, Name) VALUES
  (1, 'AUTHORIZED', 'Authorized'), (2, 'NOT_AUTHORIZED', 'Not authorized'), (3, 'CANCELLED', 'Cancelled'), (4, 'PENDING', 'Pending');

INSERT INTO OrderItemStates (OrderItemStateID, Code, Name, isAutomatic) VALUES
  (1, 'ORDER_ACCEPTED', 'Order accepted', 0), (2, 'USER_PAID', 'User paid', 0);

INSERT INTO FileTypes (FileTypeID, Name) VALUES (1, 'Logo'), (2, 'Proof');

INSERT IGNORE INTO Currencies (CurrencyID, Code) VALUES (1, 'DKK'), (2, 'EUR');

INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, OrderNotificationAlarmWeeks) VALUES
  (1401, 'Order test shop', 'Order Test ApS', 'orders.example.com', 'shop@orders.example.com', 2),
  (1402, 'Profit test shop', 'Profit Test ApS', 'profit.example.com', 'shop@profit.example.com', NULL);

INSERT INTO Customers (CustomerID, Name, ParentCustomerID) VALUES (1403, 'Profit child shop', 1402);

INSERT INTO Users (UserID, CustomerID, Name, Email, PhoneNumber) VALUES (1401, 1401, 'Olga Orderer', 'olga@orders.example.com', '12345678');

INSERT INTO Suppliers (SupplierID, Name) VALUES (1401, 'Order test supplier');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight) VALUES (1401, 'OT-1401', 1401, 1, 0.5);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (1, 1401, 'Products', 'ProductName', 'Order test mug');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (1401, 1401, '2026-01-05', '2026-01-20');

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, OrderAmount,
  ePayTxnID, isAuthorized) VALUES
  (1401, 'S1401', 2, 1401, 1401, 'Olga Orderer', 'Street 1', 'Aarhus', 'DK', 'Street 1', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 1, 25, 'en', 125, NULL, 1),
  (1402, 'S1402', 2, 1401, 1401, 'Olga Orderer', 'Street 2', 'Aarhus', 'DK', 'Street 2', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 1, 25, 'en', 125, NULL, 1),
  (1403, 'S1403', 2, 1401, 1401, 'Olga Orderer', 'Street 3', 'Aarhus', 'DK', 'Street 3', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 1, 25, 'en', 125, NULL, 1),
  (1404, 'S1404', 2, 1401, 1401, 'Olga Orderer', 'Street 4', 'Aarhus', 'DK', 'Street 4', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, 'TXN1404', 1),
  (1405, 'S1405', 1, 1401, 1401, 'Olga Orderer', 'Street 5', 'Aarhus', 'DK', 'Street 5', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0),
  (1406, 'S1406', 1, 1401, 1401, 'Olga Orderer', 'Street 6', 'Aarhus', 'DK', 'Street 6', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0),
  (1407, 'S1407', 2, 1401, 1401, 'Olga Orderer', 'Street 7', 'Aarhus', 'DK', 'Street 7', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 1, 25, 'en', 125, NULL, 1),
  (1408, 'S1408', 2, 1401, 1401, 'Olga Orderer', 'Street 8', 'Aarhus', 'DK', 'Street 8', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 1, 25, 'en', 125, NULL, 1),
  (1409, 'S1409', 1, 1401, 1401, 'Olga Orderer', 'Street 9', 'Aarhus', 'DK', 'Street 9', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0),
  (1411, 'S1411', 1, 1401, 1401, 'Olga Orderer', 'Street 11', 'Aarhus', 'DK', 'Street 11', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0),
  (1412, 'S1412', 1, 1401, 1401, 'Olga Orderer', 'Street 12', 'Aarhus', 'DK', 'Street 12', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0),
  (1414, 'S1414', 2, 1402, NULL, 'Paula Profit', 'Street 14', 'Odense', 'DK', 'Street 14', 'Odense', 'DK', 'paula@profit.example.com', '87654321', 3, 2, 25, 'en', 125, NULL, 1),
  (1415, 'S1415', 2, 1403, NULL, 'Carl Child', 'Street 15', 'Odense', 'DK', 'Street 15', 'Odense', 'DK', 'carl@profit.example.com', '87654321', 3, 2, 25, 'en', 125, NULL, 1),
  (1413, 'S1413', 1, 1401, 1401, 'Olga Orderer', 'Street 13', 'Aarhus', 'DK', 'Street 13', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 1, 25, 'en', 125, NULL, 0);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (1401, 1401, 'S1401-1', 1401, '2026-01-20', 0, 0), (1402, 1402, 'S1402-1', 1401, '2026-01-20', 0, 0),
  (1404, 1404, 'S1404-1', 1401, '2026-01-20', 0, 0),
  (1405, 1405, 'S1405-1', 1401, '2026-01-20', 0, 0), (1406, 1406, 'S1406-1', 1401, '2026-01-20', 0, 0),
  (1407, 1407, 'S1407-1', 1401, '2026-01-20', 0, 0), (1408, 1408, 'S1408-1', 1401, '2026-01-20', 0, 0),
  (1409, 1409, 'S1409-1', 1401, '2026-01-20', 0, 0), (1411, 1411, 'S1411-1', 1401, '2026-01-20', 0, 0),
  (1412, 1412, 'S1412-1', 1401, '2026-01-20', 0, 0), (1413, 1413, 'S1413-1', 1401, '2026-01-20', 0, 0),
  (1414, 1414, 'S1414-1', 1401, '2026-01-20', 0, 0), (1415, 1415, 'S1415-1', 1401, '2026-01-20', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (1401, 1401, 1401, 'S1401-1-1', 1401, 1401, 100, 100), (1402, 1402, 1402, 'S1402-1-1', 1401, 1401, 100, 100),
  (1403, 1403, NULL, 'S1403-1-1', 1401, 1401, 100, 100), (1404, 1404, 1404, 'S1404-1-1', 1401, 1401, 100, 100),
  (1405, 1405, 1405, 'S1405-1-1', 1401, 1401, 100, 100), (1406, 1406, 1406, 'S1406-1-1', 1401, 1401, 100, 100),
  (1407, 1407, 1407, 'S1407-1-1', 1401, 1401, 100, 100), (1408, 1408, 1408, 'S1408-1-1', 1401, 1401, 100, 100),
  (1409, 1409, 1409, 'S1409-1-1', 1401, 1401, 100, 100), (1410, 1408, NULL, 'S1408-2', 1401, 1401, 10, 10),
  (1411, 1411, 1411, 'S1411-1-1', 1401, 1401, 100, 100), (1412, 1412, 1412, 'S1412-1-1', 1401, 1401, 100, 100),
  (1413, 1413, 1413, 'S1413-1-1', 1401, 1401, 100, 100), (1414, 1414, 1414, 'S1414-1-1', 1401, 1401, 100, 100),
  (1415, 1415, 1415, 'S1415-1-1', 1401, 1401, 100, 100);

INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES
  (1404, 2, '{"date":"2026-01-02 10:00:00","StateOptionCode":"NOT_PAID"}');
