-- Reference rows that the jobs need and that no route creates.

INSERT INTO Languages (LanguageID, Name, Code, ImageName, isDeleted, IsDefault) VALUES
  (1, 'English', 'en', 'en.png', 0, 1),
  (2, 'Dansk', 'da', 'da.png', 0, 0);

INSERT INTO PaymentTypes (PaymentTypeID, Code) VALUES
  (1, 'CreditCard'), (2, 'PayPal'), (3, 'Invoice');

INSERT INTO PaymentTypeTranslations (PaymentTypeID, LanguageID, Name) VALUES
  (1, 1, 'Credit card'), (2, 1, 'PayPal'), (3, 1, 'Invoice'),
  (1, 2, 'Betalingskort'), (2, 2, 'PayPal'), (3, 2, 'Faktura');

INSERT IGNORE INTO TranslationProperties (ObjectType, PropertyName) VALUES
  ('ProductAdditionalCosts', 'AdditionalCostName'), ('ProductGovernmentalCosts', 'GovernmentalCostName'),
  ('LogoTypes', 'LogoTypeName'), ('LogoTypes', 'LogoTypeDescription'), ('LogoPositions', 'LogoPositionDescription');

-- Suppliers, inquiries and claims: inquiry statuses, claim types, and inquiries (no route creates them).
INSERT INTO InquiryStatuses (InquiryStatusID, Code) VALUES (1, 'New'), (2, 'Answered');

INSERT INTO ClaimTypes (ClaimTypeID) VALUES (1), (2);

INSERT INTO ClaimTypeTranslations (ClaimTypeID, LanguageID, Name) VALUES
  (1, 1, 'Defective goods'), (2, 1, 'Late delivery'),
  (1, 2, 'Defekte varer'), (2, 2, 'Forsinket levering');

INSERT INTO Inquiries (InquiryID, InquiryStatusID, CustomerID, CompanyName, Email, ProductDescription, Quantity, InquiryDate) VALUES
  (1, 1, 9101, 'Inquiring Ltd', 'buyer@inquiring.test', 'Blue mugs with logo', 500, '2026-01-05 10:00:00'),
  (2, 2, 9101, 'Inquiring Ltd', 'buyer@inquiring.test', 'Printed pens', 2000, '2026-01-06 10:00:00'),
  (3, 1, 9102, 'Flagging Ltd', 'buyer@flagging.test', 'Tote bags', 300, '2026-01-07 10:00:00'),
  (4, 1, 9103, 'Reading Ltd', 'buyer@reading.test', 'Caps', 100, '2026-01-08 10:00:00'),
  (5, 1, 9104, 'Leaving Ltd', 'buyer@leaving.test', 'Umbrellas', 50, '2026-01-09 10:00:00');

INSERT INTO InquiryFiles (InquiryID, FileName) VALUES (1, 'mug-sketch.png'), (1, 'logo.pdf');

-- Reference data and site content.

INSERT INTO Currencies (CurrencyID, Name, Code, Symbol, Position, ParentCurrencyID, IsDefault) VALUES
  (2, 'Danish krone', 'DKK', 'kr', 1, NULL, 1),
  (1, 'Euro', 'EUR', '€', 2, NULL, 0),
  (3, 'US dollar', 'USD', '$', 3, NULL, 0),
  (4, 'Swedish krona', 'SEK', 'kr', 4, NULL, 0),
  (5, 'Pound sterling', 'GBP', '£', 5, 1, 0);

INSERT INTO Countries (CountryID, Name, Alpha2Code, Alpha3Code, CurrencyID, isVATNumberMandatory, isCountry, isTransportationOriginCountry, PostalRegex, PostalCodeFormat, VaildPostalcode) VALUES
  (1, 'Denmark', 'DK', 'DNK', 2, 1, 1, 1, '^[0-9]{4}$', 'NNNN', '2100'),
  (2, 'Germany', 'DE', 'DEU', 1, 1, 1, 0, '^[0-9]{5}$', 'NNNNN', '10115'),
  (3, 'Sweden', 'SE', 'SWE', 4, 1, 1, 0, '^[0-9]{3} ?[0-9]{2}$', 'NNN NN', '114 55'),
  (4, 'United Kingdom', 'GB', 'GBR', 5, 0, 1, 0, '^[A-Z]{1,2}[0-9][A-Z0-9]? ?[0-9][A-Z]{2}$', 'A9 9AA', 'SW1A 1AA'),
  (5, 'United States', 'US', 'USA', 3, 0, 1, 0, '^[0-9]{5}(-[0-9]{4})?$', 'NNNNN', '10001'),
  (6, 'France', 'FR', 'FRA', 1, 1, 1, 0, '^[0-9]{5}$', 'NNNNN', '75001'),
  (7, 'Norway', 'NO', 'NOR', NULL, 0, 1, 0, '^[0-9]{4}$', 'NNNN', '0150'),
  (8, 'Poland', 'PL', 'POL', NULL, 1, 1, 0, NULL, NULL, NULL),
  (9, 'China', 'CN', 'CHN', NULL, 0, 1, 1, NULL, NULL, NULL),
  (10, 'China transport', 'X1', 'XX1', NULL, 0, 0, 1, NULL, NULL, NULL),
  (11, 'Switzerland transport', 'X2', 'XX2', NULL, 0, 0, 1, NULL, NULL, NULL);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'Countries', 'CountryName', 'Denmark'), (2, 1, 'Countries', 'CountryName', 'Danmark'),
  (1, 2, 'Countries', 'CountryName', 'Germany'), (2, 2, 'Countries', 'CountryName', 'Tyskland'),
  (1, 3, 'Countries', 'CountryName', 'Sweden'), (2, 3, 'Countries', 'CountryName', 'Sverige'),
  (1, 2, 'Currencies', 'CurrencyName', 'Danish krone'), (2, 2, 'Currencies', 'CurrencyName', 'Danske kroner'),
  (1, 1, 'Currencies', 'CurrencyName', 'Euro'), (2, 1, 'Currencies', 'CurrencyName', 'Euro'),
  (1, 1, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Setup cost'),
  (2, 1, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Opstartsomkostning'),
  (1, 2, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Handling'),
  (2, 2, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Håndtering'),
  (1, 3, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Freight per kg'),
  (2, 3, 'ProductAdditionalCostTypes', 'ProductAdditionalCostTypeName', 'Fragt pr. kg');

INSERT INTO VATRates (CountryAlpha2Code, Percentage, ValidFrom, ValidTo) VALUES
  ('DK', 25, '2000-01-01', '9999-12-31'),
  ('DE', 16, '2000-01-01', '2007-01-01'),
  ('DE', 19, '2007-01-01', '9999-12-31'),
  ('SE', 25, '2000-01-01', '9999-12-31');

INSERT INTO CurrencyExchangeRateLists (CurrencyExchangeRateListID, CustomerID, ValidFrom, ValidTo) VALUES
  (1, 1, '2020-01-01', '2024-01-01'),
  (2, 1, '2024-01-01', '9999-12-31');

INSERT INTO CurrencyExchangeRates (CurrencyExchangeRateListID, CurrencyID, ExchangeRate) VALUES
  (1, 2, 1), (1, 1, 7.4500), (1, 3, 6.5000),
  (2, 2, 1), (2, 1, 7.4600), (2, 3, 6.9000), (2, 4, 0.6500);

INSERT INTO Themes (ThemeID, Name, Main, Lable, Alert, ButtonHover) VALUES
  (1, 'Blue', '#1f4e8c', '#ffffff', '#d9534f', '#163a69'),
  (2, 'Green', '#2e7d32', '#ffffff', '#d9534f', '#1b5e20');

INSERT INTO SocialMedias (SocialMediaID, Name, ShortCode, isDeleted) VALUES
  (1, 'Facebook', 'fb', 0), (2, 'LinkedIn', 'in', 0), (3, 'Instagram', 'ig', 0), (4, 'Google+', 'gp', 1);

INSERT INTO ProductAdditionalCostTypes (ProductAdditionalCostTypeID, Code) VALUES
  (1, 'PerOrder'), (2, 'PerUnit'), (3, 'PerKg');

INSERT INTO PackingTypes (PackingTypeID, PackingType, Name) VALUES
  (1, 'BOXED', 'Boxed'), (2, 'PALETIZED', 'Palletized');

INSERT IGNORE INTO TranslationProperties (ObjectType, PropertyName) VALUES
  ('Categories', 'CategoryName'), ('ProductSizes', 'ProductSizeName'), ('ProductColors', 'ProductColorName'),
  ('ProductProperties', 'PropertyName'), ('ProductUnits', 'ProductUnitName');

-- Orders: no route places an order, so the orders the order routes work on are seeded here (S1405, S1406, S1409 and S1411..S1413 not yet authorised),
-- with the customer, user, supplier, product and production line they belong to.
INSERT INTO OrderStatuses (OrderStatusID, Code) VALUES (1, 'PROFORMA_INVOICE'), (2, 'ORDER_PLACED'), (3, 'ORDER_COMPLETED');

INSERT INTO PaymentAuthorizationStatuses (PaymentAuthorizationStatusID, Code, Name) VALUES
  (1, 'AUTHORIZED', 'Authorized'), (2, 'NOT_AUTHORIZED', 'Not authorized'), (3, 'CANCELLED', 'Cancelled'), (4, 'PENDING', 'Pending');

INSERT INTO OrderItemStates (OrderItemStateID, Code, Name, isAutomatic) VALUES
  (1, 'ORDER_ACCEPTED', 'Order accepted', 0), (2, 'USER_PAID', 'User paid', 0);

INSERT INTO FileTypes (FileTypeID, Name) VALUES (1, 'Logo'), (2, 'Proof');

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
  (1401, 'S1401', 2, 1401, 1401, 'Olga Orderer', 'Street 1', 'Aarhus', 'DK', 'Street 1', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 2, 25, 'en', 125, NULL, 1),
  (1402, 'S1402', 2, 1401, 1401, 'Olga Orderer', 'Street 2', 'Aarhus', 'DK', 'Street 2', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 2, 25, 'en', 125, NULL, 1),
  (1403, 'S1403', 2, 1401, 1401, 'Olga Orderer', 'Street 3', 'Aarhus', 'DK', 'Street 3', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 2, 25, 'en', 125, NULL, 1),
  (1404, 'S1404', 2, 1401, 1401, 'Olga Orderer', 'Street 4', 'Aarhus', 'DK', 'Street 4', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, 'TXN1404', 1),
  (1405, 'S1405', 1, 1401, 1401, 'Olga Orderer', 'Street 5', 'Aarhus', 'DK', 'Street 5', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0),
  (1406, 'S1406', 1, 1401, 1401, 'Olga Orderer', 'Street 6', 'Aarhus', 'DK', 'Street 6', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0),
  (1407, 'S1407', 2, 1401, 1401, 'Olga Orderer', 'Street 7', 'Aarhus', 'DK', 'Street 7', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 2, 25, 'en', 125, NULL, 1),
  (1408, 'S1408', 2, 1401, 1401, 'Olga Orderer', 'Street 8', 'Aarhus', 'DK', 'Street 8', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 3, 2, 25, 'en', 125, NULL, 1),
  (1409, 'S1409', 1, 1401, 1401, 'Olga Orderer', 'Street 9', 'Aarhus', 'DK', 'Street 9', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0),
  (1411, 'S1411', 1, 1401, 1401, 'Olga Orderer', 'Street 11', 'Aarhus', 'DK', 'Street 11', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0),
  (1412, 'S1412', 1, 1401, 1401, 'Olga Orderer', 'Street 12', 'Aarhus', 'DK', 'Street 12', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0),
  (1414, 'S1414', 2, 1402, NULL, 'Paula Profit', 'Street 14', 'Odense', 'DK', 'Street 14', 'Odense', 'DK', 'paula@profit.example.com', '87654321', 3, 1, 25, 'en', 125, NULL, 1),
  (1415, 'S1415', 2, 1403, NULL, 'Carl Child', 'Street 15', 'Odense', 'DK', 'Street 15', 'Odense', 'DK', 'carl@profit.example.com', '87654321', 3, 1, 25, 'en', 125, NULL, 1),
  (1413, 'S1413', 1, 1401, 1401, 'Olga Orderer', 'Street 13', 'Aarhus', 'DK', 'Street 13', 'Aarhus', 'DK', 'olga@orders.example.com', '12345678', 1, 2, 25, 'en', 125, NULL, 0);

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

-- An order (S1420, not yet authorised, its item not yet in a suborder) that takes its production line to the next price and to the minimum
-- production quantity, beside another buyer's order placed below it (S1421), of a product low on stock.
INSERT INTO Customers (CustomerID, Name, ContactEmail, SupportEmail) VALUES (1420, 'Price drop shop', 'shop@pricedrop.example.com', 'support@pricedrop.example.com');

INSERT INTO Users (UserID, CustomerID, Name, Email) VALUES (1420, 1420, 'Anna Authoriser', 'anna@pricedrop.example.com'), (1421, 1420, 'Bo Buyer', 'bo@pricedrop.example.com');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, ImageName, MinimumProductionOrder, StockBalance, StockBalanceAlert) VALUES
  (1420, 'PD-1420', 1401, 'drop.jpg', 150, 5, 10);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (1, 1420, 'Products', 'ProductName', 'Price drop mug');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (1420, 1420, '2030-02-01', '2030-02-20');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (1420, 10, 99, 6, 0, 1), (1420, 100, 2147483647, 5, 0, 2);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceCountry, DeliveryCountry, Email,
  PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, OrderAmount, isAuthorized) VALUES
  (1420, 'S1420', 1, 1420, 1420, 'Anna Authoriser', 'DK', 'DK', 'anna@pricedrop.example.com', 1, 2, 25, 'en', 675, 0),
  (1421, 'S1421', 2, 1420, 1421, 'Bo Buyer', 'DK', 'DK', 'bo@pricedrop.example.com', 3, 2, 25, 'en', 450, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (1421, 1421, 'S1421-1', 1401, '2030-02-20', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, isPlacedBelowMPQ) VALUES
  (1420, 1420, NULL, 'S1420-1', 1420, 1420, 90, 0, 0), (1421, 1421, 1421, 'S1421-1-1', 1420, 1420, 60, 0, 1);

-- Customers, users, admin users, roles and sign-in: the items of the webshop set-up menu.
INSERT INTO WebshopMenus (Code, Name, URL) VALUES
  ('Shop', 'Shop details', 'shop-details'), ('Users', 'Users', 'users'), ('Payment', 'Payment', 'payment'),
  ('Currency', 'Currencies', 'currencies'), ('WebshopColor', 'Webshop colours', 'webshop-colors'), ('Categories', 'Categories', 'categories'),
  ('Products', 'Products', 'products'), ('Languages', 'Languages', 'languages'), ('Footer', 'Footer', 'footer');

-- Shopping cart, cart prices and transport costs: transport organisations, price lists (the IDs the price-list
-- imports name), shipment (service) types, handling costs, shipping methods, regions of the China price lists;

-- and a product on two web shops for the cart (the product catalogue's routes are not in this part yet).
INSERT INTO TransportationOrganisations (TransportationOrganisationID, Title) VALUES
  (1, 'TNT'), (2, 'UPS'), (3, 'DHL'), (4, 'BWS'), (5, 'GLD'), (6, 'DSV');

INSERT INTO TransportationPriceLists (PriceListID, TransportationOrganisationID, ValidFrom, ValidThru) VALUES
  (1, 2, '2015-01-01', '2018-12-31'),
  (7, 1, '2019-01-01', '9999-12-31'), (9, 2, '2019-01-01', '9999-12-31'), (10, 3, '2020-01-01', '9999-12-31'),
  (11, 4, '2020-01-01', '9999-12-31'), (12, 5, '2021-01-01', '9999-12-31'), (13, 6, '2022-01-01', '9999-12-31'),
  (14, 4, '2022-01-01', '9999-12-31');

INSERT INTO TransportationShipmentTypes (ShipmentTypeID, Title) VALUES (1, 'Parcel'), (2, 'Pallet');

INSERT INTO TransportationShipmentServiceTypes (ShipmentServiceTypeID, Title) VALUES
  (1, 'UPS Expedited'), (4, 'UPS Express Saver'), (6, 'TNT Standard'), (9, 'DHL Express'), (10, 'BWS'), (12, 'GLD 6 pallets'),
  (13, 'DSV Parcel'), (14, 'DSV Export eco'), (15, 'DSV Export'), (16, 'DSV X trade'), (17, 'DSV Import eco'),
  (18, 'BWS Eco'), (19, 'BWS Eco WW');

INSERT INTO TransportationHandlingCosts (CostPerCartonDKK, CostPerUnitDKK, MinimumCostDKK, ValidFrom, ValidTo) VALUES
  (8, 2, 25, '2020-01-01', '9999-12-31');

INSERT INTO ShippingMethods (ShippingID, ShippingName, IsDeleted) VALUES
  (1, 'Courier', 0), (2, 'Xpress', 0), (3, 'Air', 0), (4, 'Rail', 0), (5, 'Sea', 0), (6, 'Truck', 1);

INSERT INTO Countries (CountryID, Name, Alpha2Code, Alpha3Code, isCountry, isTransportationOriginCountry) VALUES
  (1101, 'China region 1', 'C1', 'XC1', 0, 1), (1102, 'China region 2', 'C2', 'XC2', 0, 1), (1103, 'China region 3', 'C3', 'XC3', 0, 1),
  (1104, 'China region 4', 'C4', 'XC4', 0, 1), (1105, 'China region 5', 'C5', 'XC5', 0, 1);

INSERT INTO Customers (CustomerID, Name, Country) VALUES (11001, 'Cart shop', 'DK'), (11002, 'Cart price shop', 'DK'), (11003, 'Cart tier shop', 'DK');

INSERT INTO Suppliers (SupplierID, Name, Country) VALUES (11001, 'Cart supplier', 'PL');

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID, PiecesPerUnit, UnitWeight, TransportationOriginCountryCode,
  DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder) VALUES
  (11001, 11001, 'CART-MUG', 2, 10, 1.5, 'PL', 1, 2, 50);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 11001, 'Products', 'ProductName', 'Cart mug'), (2, 11001, 'Products', 'ProductName', 'Kurv krus');

INSERT INTO ProductPrices (ProductID, MinimumQuantity, MaximumQuantity, Price) VALUES
  (11001, 1, 99, 12), (11001, 100, 999, 10);

INSERT INTO Customers_Products (CustomerID, ProductID) VALUES (11001, 11001), (11002, 11001), (11003, 11001);

-- Warehouse integration: the EU area of the logistics API, order item states, and the queues of products,
-- purchase orders and sales orders with the delivery notes they name (no route fills the queues).
INSERT IGNORE INTO GeoAreas_Countries (AreaId, CountryID) VALUES (1, 1), (1, 2), (1, 3), (1, 6), (1, 8);

INSERT IGNORE INTO OrderItemStates (OrderItemStateID, Code, Name, isAutomatic) VALUES
  (12, 'DISPATCHED', 'Dispatched', 0), (13, 'DELIVERED', 'Delivered', 0);

INSERT INTO LogisticsVendors (LogisticsVendorID, Name, City, CustomerID) VALUES (1801, 'Integrated Logistics', 'Kolding', 1801);

INSERT INTO Warehouses (WarehouseID, LogisticsVendorID, Name, City) VALUES (1801, 1801, 'Integrated North', 'Kolding');

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, DeliveryWeeksFrom, DeliveryWeeksTo, StockBalance, isInternalStockProduct, WarehouseID, BarCode) VALUES
  (1801, 1801, 'WHI-1801', 1, 2, 5, 1, 1801, 'WH-1801'), (1802, 1801, 'WHI-1802', 1, 2, 5, 1, 1801, 'WH-1802'), (1803, 1801, 'WHI-1803', 1, 2, 5, 1, 1801, 'WH-1803');

INSERT INTO ProductsToWarehouseDeliveryStatus (ProductToWarehouseId, ProductId, CustomerId, WarehouseId, ProductDeliveryStatus) VALUES
  (1801, 1801, 1801, 1801, 1), (1802, 1802, 1801, 1801, 13), (1803, 1803, 1802, 1801, 1);

INSERT INTO Orders (OrderID, OrderIdManual, CustomerID, DeliveryCountry) VALUES
  (1801, 'S1801', 1801, 'DK'), (1802, 'S1802', 1801, 'US'), (1803, 'S1803', 1803, 'DE');

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, ProductID, ProductionLineID, Quantity) VALUES
  (1801, 1801, 1801, 1801, 1801, 10), (1802, 1801, 1801, 1802, 1802, 20), (1803, 1802, 1802, 1803, 1803, 30),
  (1804, 1803, 1803, 1801, 1804, 7);

INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES
  (1801, 12, '{"date":"2026-01-05T10:00:00Z","StateOptionCode":"DISPATCHED"}'),
  (1803, 12, '{"date":"2026-01-05T10:00:00Z","StateOptionCode":"DISPATCHED"}'),
  (1804, 12, '{"date":"2026-01-05T10:00:00Z","StateOptionCode":"DISPATCHED"}');

INSERT INTO Invoices (InvoiceID, OrderID, SubOrderID, InvoiceType, InvoiceTypeID, InvoiceNumber, InvoiceData, CreationDate) VALUES
  (1801, 1801, 1801, 'DELIVERY_NOTE', 3, 'DN1801', '{"OrderID":1801,"CustomerID":1801,"DeliveryRecipient":"Dora Dock","DeliveryCity":"Vejle","DeliveryCountry":"DK","OrderItems":[{"OrderItemID":1801,"OrderID":1801,"ProductID":1801,"ProductIdManual":"WHI-1801","SuborderID":1801,"SuborderNumber":"S1801-1","OrderedQuantity":10,"Barcode":"5701801"},{"OrderItemID":1802,"OrderID":1801,"ProductID":1802,"ProductIdManual":"WHI-1802","SuborderID":1801,"SuborderNumber":"S1801-1","OrderedQuantity":20,"Barcode":"5701802"}]}', '2026-01-05 09:00:00'),
  (1802, 1802, 1802, 'DELIVERY_NOTE', 3, 'DN1802', '{"OrderID":1802,"CustomerID":1801,"DeliveryRecipient":"Ulla Unloader","DeliveryCity":"Boston","DeliveryCountry":"US","OrderItems":[{"OrderItemID":1803,"OrderID":1802,"ProductID":1803,"ProductIdManual":"WHI-1803","SuborderID":1802,"SuborderNumber":"S1802-1","OrderedQuantity":30,"Barcode":"5701803"}]}', '2026-01-06 09:00:00'),
  (1803, 1803, 1803, 'DELIVERY_NOTE', 3, 'DN1803', '{"OrderID":1803,"CustomerID":1803,"DeliveryCountry":"DE","OrderItems":[{"OrderItemID":1804,"OrderID":1803,"ProductID":1801,"ProductIdManual":"WHI-1801","SuborderID":1803,"SuborderNumber":"S1803-1","OrderedQuantity":7,"Barcode":"5701801"}]}', '2026-01-07 09:00:00');

INSERT INTO WarehouseIntegrationPurchaseOrderQueue (Id, DeliveryNoteId, DeliveryNoteNumber, CustomerId, WarehouseId, State, FaultResults, PurchaseOrderItemResultQuanties) VALUES
  (1801, 9801, 'PO1801', 1801, 1801, 1, '[]', '[]'),
  (1802, 9802, 'PO1802', 1801, 1801, 2, '[]', '[]'),
  (1803, 9803, 'PO1803', 1801, 1801, 8, '[]', '[]'),
  (1804, 9804, 'PO1804', 1802, 1801, 2, '[]', '[]'),
  (1805, 9805, 'PO1805', 1802, 1801, 2, '[{"Result":1021,"NumberOfRetry":2}]', '[]'),
  (1806, 1801, 'DN1801', 1803, 1801, 2, '[]', '[]'),
  (1807, 1802, 'DN1802', 1803, 1801, 2, '[]', '[]'),
  (1808, 1803, 'DN1803', 1803, 1801, 2, '[]', '[]');

INSERT INTO WarehouseIntegrationSalesOrderQueue (Id, DeliveryNoteId, DeliveryNoteNumber, CustomerId, WarehouseId, MasterTrackingInfo, State, FaultResults, SalesOrderItemResultQuanties) VALUES
  (1801, 9801, 'SO1801', 1801, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 1, '[]', '[]'),
  (1802, 9802, 'SO1802', 1801, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]', '[]'),
  (1803, 9803, 'SO1803', 1802, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]', '[]'),
  (1804, 9804, 'SO1804', 1802, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[{"Result":1027,"NumberOfRetry":1}]', '[]'),
  (1805, 1801, 'DN1801', 1803, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]',
    '[{"OrderItem":{"ProductId":1801,"ProductIdManual":"WHI-1801","ProductWarehouseId":"WH-1801","OrderItemId":1801,"SubOrderId":1801}}]'),
  (1806, 1802, 'DN1802', 1803, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]',
    '[{"OrderItem":{"ProductId":1803,"ProductIdManual":"WHI-1803","ProductWarehouseId":"WH-1803","OrderItemId":1803,"SubOrderId":1802}}]');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1801, 'Products', 'ProductName', 'Warehouse mug'), (1, 1803, 'Products', 'ProductName', 'Warehouse cap');

-- A delivery note (DN1804) of an order whose item is not dispatched yet, sent to the warehouse, with what the dispatch reads: the order's
-- customer, suborder and item, the product's supplier, production line and price.
INSERT INTO Customers (CustomerID, Name, CompanyName, Country, ContactEmail, SalesEmail) VALUES
  (1804, 'Warehouse shop', 'Warehouse Shop ApS', 'DK', 'shop@warehouse.example.com', 'sales@warehouse.example.com');

INSERT INTO Suppliers (SupplierID, Name, CurrencyID, Country) VALUES (1804, 'Warehouse supplier', 1, 'DK');

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, DeliveryWeeksFrom, DeliveryWeeksTo, StockBalance, isInternalStockProduct, WarehouseID, BarCode) VALUES
  (1804, 1804, 'WHI-1804', 'bag.jpg', 1, 2, 50, 1, 1801, 'WH-1804');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1804, 'Products', 'ProductName', 'Warehouse bag'), (1, 1804, 'Products', 'ProductDescription', 'A cotton bag');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate, ProductionLineCreationDate) VALUES (1805, 1804, '2030-01-01', '2030-01-20', '2026-01-02');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES (1805, 1, 2147483647, 8, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, CustomerID, UserCompanyName, InvoiceRecipient, InvoiceCountry, DeliveryRecipient, DeliveryCountry,
  PaymentTypeID, isPaymentReceived, LanguageCode, isAuthorized, OrderCreationDate, OrderStatusID, CurrencyID, VATPercentage, OrderAmount, Email, InvoiceRecipientEmail) VALUES
  (1804, 'S1804', 1804, 'Warehouse Shop ApS', 'Willy Warehouse', 'DK', 'Willy Warehouse', 'DK', 3, 1, 'en', 1, '2026-01-08', 2, 1, 25, 150, 'willy@warehouse.example.com',
    'willy@warehouse.example.com');

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, TransportationCost, TransportationHandlingCost, DeliveryDate) VALUES
  (1804, 1804, 'S1804-1', 1804, 0, 0, '2030-01-20');

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, ProductID, ProductionLineID, Quantity, OrderItemCreationDate, OrderItemIdManual, TransportationCost) VALUES
  (1805, 1804, 1804, 1804, 1805, 15, '2026-01-08', 'S1804-1-1', 0);

INSERT INTO Invoices (InvoiceID, OrderID, SubOrderID, InvoiceType, InvoiceTypeID, InvoiceNumber, InvoiceData, CreationDate) VALUES
  (1804, 1804, 1804, 'DELIVERY_NOTE', 3, 'DN1804', '{"OrderID":1804,"CustomerID":1804,"DeliveryRecipient":"Willy Warehouse","DeliveryCountry":"DK","OrderItems":[{"OrderItemID":1805,"OrderID":1804,"ProductID":1804,"ProductIdManual":"WHI-1804","SuborderID":1804,"SuborderNumber":"S1804-1","OrderedQuantity":15,"Barcode":"WH-1804"}]}', '2026-01-08 09:00:00');

INSERT INTO WarehouseIntegrationSalesOrderQueue (Id, DeliveryNoteId, DeliveryNoteNumber, CustomerId, WarehouseId, MasterTrackingInfo, State, FaultResults, SalesOrderItemResultQuanties) VALUES
  (1807, 1804, 'DN1804', 1804, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]',
    '[{"OrderItem":{"ProductId":1804,"ProductIdManual":"WHI-1804","ProductWarehouseId":"WH-1804","OrderItemId":1805,"SubOrderId":1804}}]');

-- Product catalogue: no route creates products, so the catalogue's rows are seeded, with the suppliers they name.
INSERT IGNORE INTO Suppliers (SupplierID, Name, QualityLevel) VALUES (1, 'Nordic Promo', 4), (2, 'Print Partners', 2);

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, CurrencyID, DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder,
  isInternalStockProduct, StockBalance, StockBalanceAlert, VisibleDate, DiscontinuedDate, ProductNewEndDate, isDeleted, UnitHeight, UnitWidth, UnitDepth, HSCode,
  isIndexedBySearchEngines, ProductFeaturedEndDate) VALUES
  (1, 1, 'NP-1001', 'mug.jpg', 1, 1, 2, 50, 0, 400, 100, '2024-01-01', NULL, '2099-01-01', 0, 10, 8, 8, '6912', 1, NULL),
  (2, 1, 'NP-1002', 'pen.jpg', 1, 2, 3, 250, 1, 20, 100, '2024-01-01', NULL, NULL, 0, 14, 1, 1, '9608', 0, '2099-01-01'),
  (3, 2, 'PP-2001', 'bag.jpg', 1, 2, 4, 100, 0, 0, NULL, '2024-01-01', '2024-06-01', NULL, 1, NULL, NULL, NULL, NULL, 1, NULL),
  (4, 2, 'PP-2002', 'cap.jpg', 1, 3, 5, 100, 0, 60, 50, '2099-01-01', NULL, NULL, 0, NULL, NULL, NULL, NULL, 1, NULL);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'Products', 'ProductName', 'Ceramic mug'), (1, 1, 'Products', 'ProductDescription', 'A white ceramic mug.'), (1, 1, 'Products', 'Material', 'Ceramic'),
  (1, 1, 'Products', 'ProductH1Name', 'Ceramic mug with your logo'), (1, 1, 'Products', 'ProductMetaDescription', 'Mugs printed with your logo.'),
  (2, 1, 'Products', 'ProductName', 'Keramikkrus'), (2, 1, 'Products', 'ProductH1Name', 'Keramikkrus med dit logo'),
  (1, 2, 'Products', 'ProductName', 'Ballpoint pen'), (1, 2, 'Products', 'ProductDescription', 'A blue ballpoint pen.'), (1, 2, 'Products', 'Material', 'Plastic'),
  (1, 3, 'Products', 'ProductName', 'Cotton bag'), (1, 3, 'Products', 'Material', 'Cotton'),
  (1, 4, 'Products', 'ProductName', 'Baseball cap'), (1, 4, 'Products', 'Material', 'Cotton');

INSERT INTO ProductImages (ProductImageID, ProductID, ImageName, Position, ShowInProductDetails) VALUES
  (1, 1, 'mug.jpg', 1, 1), (2, 2, 'pen.jpg', 1, 1);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'ProductImages', 'ImageAlternativeText', 'Mug seen from the side');

INSERT INTO ProductPrices (ProductID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice) VALUES
  (1, 50, 99, 20.0000, 0), (1, 100, 2147483647, 15.0000, 0), (2, 250, 2147483647, 3.5000, 0);

INSERT INTO ProductFutureStocks (ProductID, Value, Date) VALUES (1, 1000, '2099-03-01');

-- Product attributes: no route links colours and sizes to products, gives a colour its supplier's colour ID or a product
-- its downloads and print prices, so two products of their own supplier are seeded with them.
INSERT INTO Suppliers (SupplierID, Name, QualityLevel) VALUES (801, 'Attribute Textiles', 3);

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, CurrencyID, DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder, StockBalance, VisibleDate) VALUES
  (801, 801, 'AT-801', 'tee.jpg', 1, 1, 2, 10, 30, '2024-01-01'), (802, 801, 'AT-802', 'polo.jpg', 1, 1, 2, 10, 40, '2024-01-01');

INSERT INTO ProductColors (ProductColorID, SupplierID, ColorCode, SupplierColorID) VALUES (801, 801, '#000080', 'NAVY-801'), (802, 801, '#808000', 'OLIVE-802');

INSERT INTO ProductSizes (ProductSizeID, SupplierID) VALUES (801, 801);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 801, 'Products', 'ProductName', 'Attribute tee'), (1, 802, 'Products', 'ProductName', 'Attribute polo'),
  (1, 801, 'ProductColors', 'ProductColorName', 'Attribute navy'), (1, 802, 'ProductColors', 'ProductColorName', 'Attribute olive'),
  (1, 801, 'ProductSizes', 'ProductSizeName', 'Attribute XL');

INSERT INTO Products_ProductColors (ProductID, ProductColorID, MOQ) VALUES (801, 801, 10), (802, 802, 20);

INSERT INTO Products_ProductSizes (ProductID, ProductSizeID, MOQ) VALUES (801, 801, 5), (802, 801, 5);

INSERT INTO ProductPrices (ProductPriceID, ProductID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice) VALUES (801, 801, 10, 2147483647, 7.5000, 0);

INSERT INTO ProductPrintPrices (ProductPriceID, LogoTypeID, NumberOfColors, isFixedLogo, Price) VALUES (801, 1, 1, 1, 1.5000);

INSERT INTO ProductDownloads (ProductDownloadID, ProductID, URL) VALUES (801, 801, 'http://127.0.0.1/files/tee-sheet.pdf');

-- E-mails: the message centre's mails are written only by the mails that go out with an invoice or credit note,
-- so the mails the message-centre routes work on are seeded here, each test with its own shop and user.
INSERT INTO Customers (CustomerID, Name, ContactEmail, ImageName, ParentCustomerID) VALUES
  (1701, 'Mail shop A', 'a@mailshop.example', 'a.png', NULL), (1703, 'Mail shop B', 'b@mailshop.example', NULL, NULL),
  (1704, 'Mail shop C', 'c@mailshop.example', NULL, NULL), (1705, 'Mail shop D', 'd@mailshop.example', NULL, NULL),
  (1706, 'Mail shop D child', 'dc@mailshop.example', NULL, 1705);

INSERT INTO Users (UserID, CustomerID, Username, Name, Email, ImageName) VALUES
  (1701, 1701, 'ulla@mailshop.example', 'Ulla User', 'ulla@mailshop.example', 'ulla.png'),
  (1703, 1703, 'bo@mailshop.example', 'Bo User', 'bo@mailshop.example', NULL),
  (1704, 1704, 'cai@mailshop.example', 'Cai User', 'cai@mailshop.example', NULL);

INSERT INTO EmailTypes (EmailTypeID, Code) VALUES (1, 'Message');

INSERT INTO Emails (EmailID, SenderID, ReceiverID, CustomerID, EmailTypeID, Subject, Body, SendingTime, SenderType, ReceiverType,
  RelatedToEmailID, OriginalEmailID, isDraft, isUnreadWebshop, isUnreadLink) VALUES
  (1701, 1701, 1701, 1701, 1, 'Mugs in blue?', 'Can the mugs be blue?', '2026-01-05 10:00:00', 'USER', 'WEBSHOP', NULL, NULL, 0, 1, 1),
  (1702, 1701, 1701, 1701, 1, 'Re: Mugs in blue?', 'Yes, they can.', '2026-01-06 10:00:00', 'WEBSHOP', 'USER', 1701, 1701, 0, 0, 1),
  (1703, 1701, 1701, 1701, 1, 'Pens', 'Not sent yet', '2026-01-07 10:00:00', 'USER', 'WEBSHOP', NULL, NULL, 1, 1, 1),
  (1711, 1703, 1703, 1703, 1, 'Delivery date', 'When do the bags come?', '2026-01-05 10:00:00', 'USER', 'WEBSHOP', NULL, NULL, 0, 1, 1),
  (1712, 1703, 1703, 1703, 1, 'Invoice copy', 'Please send a copy.', '2026-01-06 10:00:00', 'USER', 'WEBSHOP', NULL, NULL, 0, 1, 1),
  (1721, 1704, 1704, 1704, 1, 'First', 'One', '2026-01-05 10:00:00', 'WEBSHOP', 'USER', NULL, NULL, 0, 0, 1),
  (1722, 1704, 1704, 1704, 1, 'Second', 'Two', '2026-01-06 10:00:00', 'WEBSHOP', 'USER', NULL, NULL, 0, 0, 1),
  (1723, 1704, 1704, 1704, 1, 'Third', 'Three', '2026-01-07 10:00:00', 'WEBSHOP', 'USER', NULL, NULL, 0, 0, 1),
  (1731, 0, 1705, 1705, 1, 'To the parent shop', 'P', '2026-01-05 10:00:00', 'ADMIN', 'WEBSHOP', NULL, NULL, 0, 1, 0),
  (1732, 0, 1706, 1706, 1, 'To the child shop', 'C', '2026-01-06 10:00:00', 'ADMIN', 'WEBSHOP', NULL, NULL, 0, 1, 0);

-- E-mails: orders the order notification and MPQ mails are written from (no route places an order);
-- production line 1707 is short of its minimum production quantity, line 1708 has reached it.
INSERT INTO Customers (CustomerID, Name, ContactEmail, ContactNumber, SupportEmail, DomainName, isSocialMediaSharingEnabled) VALUES
  (1707, 'Mail order shop', 'shop@mailorders.example', '11223344', 'support@mailorders.example', 'mailorders', 1);

INSERT INTO CustomerThemes (CustomerID, Main) VALUES (1707, '#336699');

INSERT INTO Customers_SocialMedias (CustomerID, SocialMediaID) VALUES (1707, 1);

INSERT INTO Users (UserID, CustomerID, Username, Name, Email) VALUES
  (1707, 1707, 'mona@mailorders.example', 'Mona Mailer', 'mona@mailorders.example'),
  (1708, 1707, 'nils@mailorders.example', 'Nils Mailer', 'nils@mailorders.example');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, MinimumProductionOrder) VALUES (1707, 'MO-1707', 1401, 500), (1708, 'MO-1708', 1401, 100);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1707, 'Products', 'ProductName', 'Mail mug'), (1, 1708, 'Products', 'ProductName', 'Mail pen');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (1707, 1707, '2026-03-05', '2026-03-20'), (1708, 1708, '2026-03-05', '2026-03-20');

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, Email, PaymentTypeID, CurrencyID, VATPercentage,
  LanguageCode, OrderAmount, isAuthorized) VALUES
  (1707, 'S1707', 2, 1707, 1707, 'Mona Mailer', 'mona@mailorders.example', 3, 2, 25, 'en', 125, 1),
  (1708, 'S1708', 2, 1707, 1708, 'Nils Mailer', 'nils@mailorders.example', 3, 2, 25, 'en', 125, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (1707, 1707, 'S1707-1', 1401, '2026-03-20', 0, 0), (1708, 1708, 'S1708-1', 1401, '2026-03-20', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity) VALUES
  (1707, 1707, 1707, 'S1707-1-1', 1707, 1707, 100), (1708, 1708, 1708, 'S1708-1-1', 1707, 1707, 150),
  (1709, 1708, 1708, 'S1708-1-2', 1708, 1708, 200);

-- E-mails: orders whose dispatch, invoice, shipping notice, credit note and changed delivery date are mailed
-- (no route places an order), each with its buyer's, delivery and invoice addresses, on a shop with a sales address and a
-- product with a description; S1714 is on its own production line.
INSERT INTO Customers (CustomerID, Name, CompanyName, ContactEmail, SalesEmail, DomainName, PaymentTermsNumberOfDays) VALUES
  (1711, 'Mail invoice shop', 'Mail Invoice ApS', 'shop@mailinvoices.example', 'sales@mailinvoices.example', 'mailinvoices', 30);

INSERT INTO Users (UserID, CustomerID, Username, Name, Email) VALUES (1711, 1711, 'olga@mailinvoices.example', 'Olga Orderer', 'olga@mailinvoices.example');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, ImageName) VALUES (1711, 'MI-1711', 1401, 1, 'cup.jpg');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1711, 'Products', 'ProductName', 'Mail invoice cup'), (1, 1711, 'Products', 'ProductDescription', 'A white cup');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (1711, 1711, '2026-04-01', '2026-04-15'), (1714, 1711, '2026-05-01', '2026-05-15');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (1711, 1, 1000, 4, 0, 1), (1714, 1, 1000, 4, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, DeliveryEmail, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID,
  CurrencyID, VATPercentage, LanguageCode, OrderAmount, isAuthorized) VALUES
  (1711, 'S1711', 2, 1711, 1711, 'Olga Orderer', 'Road 11', 'Vejle', 'DK', 'Olga Orderer', 'Dock 11', 'Vejle', 'DK', 'olga@mailinvoices.example',
   'dock@mailinvoices.example', 'books@mailinvoices.example', '11223344', 3, 1, 25, 'en', 400, 1),
  (1712, 'S1712', 2, 1711, 1711, 'Olga Orderer', 'Road 12', 'Vejle', 'DK', 'Olga Orderer', 'Dock 12', 'Vejle', 'DK', 'olga@mailinvoices.example',
   'dock@mailinvoices.example', 'books@mailinvoices.example', '11223344', 3, 1, 25, 'en', 400, 1),
  (1713, 'S1713', 2, 1711, 1711, 'Olga Orderer', 'Road 13', 'Vejle', 'DK', 'Olga Orderer', 'Dock 13', 'Vejle', 'DK', 'olga@mailinvoices.example',
   'dock@mailinvoices.example', 'books@mailinvoices.example', '11223344', 3, 1, 25, 'en', 400, 1),
  (1714, 'S1714', 2, 1711, 1711, 'Olga Orderer', 'Road 14', 'Vejle', 'DK', 'Olga Orderer', 'Dock 14', 'Vejle', 'DK', 'olga@mailinvoices.example',
   'dock@mailinvoices.example', 'books@mailinvoices.example', '11223344', 3, 1, 25, 'en', 400, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (1711, 1711, 'S1711-1', 1401, '2026-04-15', 0, 0), (1712, 1712, 'S1712-1', 1401, '2026-04-15', 0, 0),
  (1713, 1713, 'S1713-1', 1401, '2026-04-15', 0, 0), (1714, 1714, 'S1714-1', 1401, '2026-05-15', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice) VALUES
  (1711, 1711, 1711, 'S1711-1-1', 1711, 1711, 100, 0, 4), (1712, 1712, 1712, 'S1712-1-1', 1711, 1711, 100, 0, 4),
  (1713, 1713, 1713, 'S1713-1-1', 1711, 1711, 100, 0, 4), (1714, 1714, 1714, 'S1714-1-1', 1711, 1714, 100, 0, 4);

-- Order item states, dispatch, delivery notes and production lines: the states and their options,
-- production line states, names of the payment authorisation statuses; and, as no route places an order, the orders on
-- production lines that the production line routes work on, with their customer, supplier and products.
INSERT IGNORE INTO OrderItemStates (OrderItemStateID, Code, Name, isAutomatic) VALUES
  (3, 'LOGO_SKETCH_APPROVED', 'Logo sketch approved', 0), (4, 'LOGO_SAMPLE_APPROVED', 'Logo sample approved', 0),
  (5, 'MINIMUM_QUANTITY_REACHED', 'Minimum quantity reached', 1), (6, 'PRODUCTION_STARTED', 'Production started', 0),
  (7, 'PRODUCTION_COMPLETED', 'Production completed', 0), (8, 'DELIVERY_NOTE_GENERATED', 'Delivery note generated', 1),
  (12, 'DISPATCHED', 'Dispatched', 0), (13, 'DELIVERED', 'Delivered', 0);

INSERT INTO OrderItemStateOptions (OrderItemStateOptionID, OrderItemStateID, Code) VALUES
  (1, 2, 'NOT_PAID'), (2, 2, 'PAID'), (3, 3, 'COMPLETED'), (4, 3, 'ENABLE_LOGO_SAMPLE'), (5, 4, 'COMPLETED'),
  (6, 5, 'MINIMUM_QUANTITY_REACHED'), (7, 12, 'NOT_DISPATCHED'), (8, 12, 'DISPATCHED'), (9, 13, 'DELIVERED');

INSERT INTO ProductionLineStates (ProductionLineStateID, Code) VALUES
  (1, 'WAITING_FOR_PRODUCTION'), (2, 'PRODUCTION_STARTED'), (3, 'PRODUCTION_COMPLETED'), (4, 'DISPATCHED');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1, 'OrderItemStates', 'OrderItemStateName', 'Order accepted'), (1, 2, 'OrderItemStates', 'OrderItemStateName', 'User paid'),
  (1, 3, 'OrderItemStates', 'OrderItemStateName', 'Logo sketch approved'), (1, 4, 'OrderItemStates', 'OrderItemStateName', 'Logo sample approved'),
  (1, 5, 'OrderItemStates', 'OrderItemStateName', 'Minimum quantity reached'), (1, 6, 'OrderItemStates', 'OrderItemStateName', 'Production started'),
  (1, 7, 'OrderItemStates', 'OrderItemStateName', 'Production completed'), (1, 8, 'OrderItemStates', 'OrderItemStateName', 'Delivery note generated'),
  (1, 12, 'OrderItemStates', 'OrderItemStateName', 'Dispatched'), (1, 13, 'OrderItemStates', 'OrderItemStateName', 'Delivered'),
  (2, 12, 'OrderItemStates', 'OrderItemStateName', 'Afsendt'),
  (1, 1, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Not paid'), (1, 2, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Paid'),
  (1, 3, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Completed'), (1, 4, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Logo sample enabled'),
  (1, 5, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Completed'), (1, 6, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Minimum quantity reached'),
  (1, 7, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Not dispatched'), (1, 8, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Dispatched'),
  (1, 9, 'OrderItemStateOptions', 'OrderItemStateOptionName', 'Delivered'),
  (1, 1, 'ProductionLineStates', 'ProductionLineStateName', 'Waiting for production'),
  (1, 2, 'ProductionLineStates', 'ProductionLineStateName', 'Production started'),
  (1, 3, 'ProductionLineStates', 'ProductionLineStateName', 'Production completed'),
  (1, 4, 'ProductionLineStates', 'ProductionLineStateName', 'Dispatched'),
  (1, 1, 'PaymentAuthorizationStatuses', 'PaymentAuthorizationStatusName', 'Authorized'),
  (1, 2, 'PaymentAuthorizationStatuses', 'PaymentAuthorizationStatusName', 'Not authorized'),
  (1, 3, 'PaymentAuthorizationStatuses', 'PaymentAuthorizationStatusName', 'Cancelled'),
  (1, 4, 'PaymentAuthorizationStatuses', 'PaymentAuthorizationStatusName', 'Pending');

INSERT INTO Customers (CustomerID, Name, CompanyName, Country) VALUES (1501, 'Production line shop', 'Production Line ApS', 'DK'),
  (1502, 'Other line shop', 'Other Line ApS', 'DK'), (1503, 'Widget line shop', 'Widget Line ApS', 'DK'),
  (1504, 'Dispatch line shop', 'Dispatch Line ApS', 'DK');

INSERT INTO Users (UserID, CustomerID, Username) VALUES (1501, 1501, 'pia.production');

INSERT INTO Suppliers (SupplierID, Name, CurrencyID, ContactName, PhoneNumber, Address, City, PostalCode, Country) VALUES
  (1501, 'Production line supplier', 1, 'Sune Supplier', '70707070', 'Fabriksvej 1', 'Vejle', '7100', 'DK');

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder, MinimumProductionOrder,
  PiecesPerUnit, UnitWeight, isInternalStockProduct) VALUES
  (1501, 1501, 'PL-1501', 'mug.jpg', 2, 3, 10, 100, 1, 0.4, 0), (1502, 1501, 'PL-1502', 'pen.jpg', 1, 2, 50, 500, 1, 0.02, 0),
  (1503, 1501, 'PL-1503', 'cap.jpg', 2, 4, 20, 200, 1, 0.1, 0), (1504, 1501, 'PL-1504', 'bag.jpg', 3, 4, 10, 100, 1, 0.3, 0),
  (1505, 1501, 'PL-1505', 'box.jpg', 1, 1, 1, 1, 1, 1, 1), (1506, 1501, 'PL-1506', 'cup.jpg', 2, 3, 10, 100, 1, 0.3, 0),
  (1507, 1501, 'PL-1507', 'hat.jpg', 2, 3, 10, 100, 1, 0.2, 0), (1508, 1501, 'PL-1508', 'tee.jpg', 2, 3, 10, 100, 1, 0.2, 0),
  (1509, 1501, 'PL-1509', 'pad.jpg', 2, 3, 10, 100, 1, 0.1, 0), (1510, 1501, 'PL-1510', 'jar.jpg', 2, 3, 10, 100, 1, 0.5, 0),
  (1511, 1501, 'PL-1511', 'mat.jpg', 2, 3, 10, 100, 1, 0.5, 0);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1501, 'Products', 'ProductName', 'Production line mug'), (1, 1502, 'Products', 'ProductName', 'Production line pen'),
  (1, 1503, 'Products', 'ProductName', 'Production line cap'), (1, 1504, 'Products', 'ProductName', 'Production line bag'),
  (1, 1505, 'Products', 'ProductName', 'Production line box'), (1, 1506, 'Products', 'ProductName', 'Production line cup'),
  (1, 1507, 'Products', 'ProductName', 'Production line hat'), (1, 1508, 'Products', 'ProductName', 'Production line tee'),
  (1, 1509, 'Products', 'ProductName', 'Production line pad'), (1, 1510, 'Products', 'ProductName', 'Production line jar'),
  (1, 1511, 'Products', 'ProductName', 'Production line mat');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate, ProductionLineCreationDate) VALUES
  (1501, 1501, '2030-03-01', '2030-03-20', '2026-01-02'), (1502, 1503, '2030-04-01', '2030-04-20', '2026-01-02'),
  (1503, 1504, '2030-05-01', '2030-05-20', '2026-01-02'), (1504, 1506, '2030-06-01', '2030-06-20', '2026-01-02'),
  (1505, 1507, '2030-06-01', '2030-06-20', '2026-01-02'), (1506, 1508, '2030-07-01', '2030-07-20', '2026-01-02'),
  (1507, 1508, '2030-08-01', '2030-08-20', '2026-01-02'), (1508, 1509, '2030-09-01', '2030-09-20', '2026-01-02'),
  (1509, 1509, '2030-10-01', '2030-10-20', '2026-01-02'), (1510, 1510, '2030-11-01', '2030-11-20', '2026-01-02'),
  (1511, 1511, '2030-12-01', '2030-12-20', '2026-01-02');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (1501, 10, 99, 5.5, 0, 1), (1501, 100, 2147483647, 4.25, 0, 2), (1502, 10, 99, 8, 0, 1), (1502, 100, 2147483647, 7, 0, 2),
  (1510, 10, 2147483647, 12, 0, 1), (1511, 10, 2147483647, 9, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, CustomerID, UserID, UserCompanyName, InvoiceRecipient, InvoiceCountry, DeliveryRecipient, DeliveryCountry,
  PaymentTypeID, isPaymentReceived, LanguageCode, isAuthorized, OrderCreationDate, OrderStatusID, CurrencyID, VATPercentage, OrderAmount, Email) VALUES
  (1501, 'PL1501', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-05', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1502, 'PL1502', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 1, 0, 'en', 1, '2026-01-06', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1503, 'PL1503', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-07', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1504, 'PL1504', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-08', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1505, 'PL1505', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-09', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1506, 'PL1506', 1502, NULL, 'Other ApS', 'Otto Other', 'DK', 'Otto Other', 'DK', 3, 1, 'en', 1, '2026-01-10', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1507, 'PL1507', 1503, NULL, 'Widget ApS', 'Wanda Widget', 'DK', 'Wanda Widget', 'DK', 3, 1, 'en', 1, '2026-01-11', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1508, 'PL1508', 1503, NULL, 'Widget ApS', 'Wanda Widget', 'DK', 'Wanda Widget', 'DK', 3, 1, 'en', 1, '2026-01-12', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1509, 'PL1509', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-13', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1510, 'PL1510', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-14', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1511, 'PL1511', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-15', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1512, 'PL1512', 1504, NULL, 'Dispatch ApS', 'Dora Dispatch', 'DK', 'Dora Dispatch', 'DK', 3, 1, 'en', 1, '2026-01-16', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1513, 'PL1513', 1504, NULL, 'Dispatch ApS', 'Dora Dispatch', 'DK', 'Dora Dispatch', 'DK', 3, 1, 'en', 1, '2026-01-17', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1514, 'PL1514', 1501, 1501, 'Buyer ApS', 'Pia Production', 'DK', 'Pia Production', 'DK', 3, 1, 'en', 1, '2026-01-18', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1515, 'PL1515', 1504, NULL, 'Dispatch ApS', 'Dora Dispatch', 'DK', 'Dora Dispatch', 'DK', 3, 1, 'en', 1, '2026-01-19', 2, 1, 25, 125, 'buyer@lines.example.com'),
  (1516, 'PL1516', 1504, NULL, 'Dispatch ApS', 'Dora Dispatch', 'DK', 'Dora Dispatch', 'DK', 3, 1, 'en', 1, '2026-01-20', 2, 1, 25, 125, 'buyer@lines.example.com');

UPDATE Orders o SET o.DeliveryAddress = 'Havnegade 2', o.DeliveryCity = 'Odense', o.DeliveryPostalCode = '5000' WHERE o.OrderID = 1516;

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, TransportationCost, TransportationHandlingCost, DeliveryDate) VALUES
  (1501, 1501, 'PL1501-1', 1501, 0, 0, '2030-03-20'), (1502, 1502, 'PL1502-1', 1501, 0, 0, '2030-03-20'), (1503, 1503, 'PL1503-1', 1501, 0, 0, '2030-04-20'), (1504, 1504, 'PL1504-1', 1501, 0, 0, '2030-05-20'),
  (1505, 1505, 'PL1505-1', 1501, 0, 0, '2030-06-20'), (1506, 1506, 'PL1506-1', 1501, 0, 0, '2030-06-20'), (1507, 1507, 'PL1507-1', 1501, 0, 0, '2030-07-20'), (1508, 1508, 'PL1508-1', 1501, 0, 0, '2030-08-20'),
  (1509, 1509, 'PL1509-1', 1501, 0, 0, '2030-09-20'), (1510, 1510, 'PL1510-1', 1501, 0, 0, '2030-10-20'), (1511, 1511, 'PL1511-1', 1501, 0, 0, '2030-04-20'),
  (1512, 1512, 'PL1512-1', 1501, 0, 0, '2030-11-20'), (1513, 1513, 'PL1513-1', 1501, 0, 0, '2030-04-20'),
  (1514, 1514, 'PL1514-1', 1501, 0, 0, '2030-04-20'), (1515, 1515, 'PL1515-1', 1501, 0, 0, '2030-12-20'),
  (1516, 1516, 'PL1516-1', 1501, 0, 0, '2030-04-20');

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, ProductID, ProductionLineID, Quantity, OrderItemCreationDate, OrderItemIdManual, TransportationCost) VALUES
  (1501, 1501, 1501, 1501, 1501, 60, '2026-01-05', 'PL1501-1-1', 0), (1502, 1502, 1502, 1501, 1501, 50, '2026-01-06', 'PL1502-1-1', 0),
  (1503, 1503, 1503, 1503, 1502, 40, '2026-01-07', 'PL1503-1-1', 0), (1504, 1504, 1504, 1504, 1503, 30, '2026-01-08', 'PL1504-1-1', 0),
  (1505, 1505, 1505, 1506, 1504, 20, '2026-01-09', 'PL1505-1-1', 0), (1506, 1506, 1506, 1507, 1505, 25, '2026-01-10', 'PL1506-1-1', 0),
  (1507, 1507, 1507, 1508, 1506, 70, '2026-01-11', 'PL1507-1-1', 0), (1508, 1508, 1508, 1508, 1507, 80, '2026-01-12', 'PL1508-1-1', 0),
  (1509, 1509, 1509, 1509, 1508, 30, '2026-01-13', 'PL1509-1-1', 0), (1510, 1510, 1510, 1509, 1509, 40, '2026-01-14', 'PL1510-1-1', 0),
  (1511, 1511, 1511, 1503, 1502, 40, '2026-01-15', 'PL1511-1-1', 0), (1512, 1512, 1512, 1510, 1510, 20, '2026-01-16', 'PL1512-1-1', 0),
  (1513, 1513, 1513, 1503, 1502, 30, '2026-01-17', 'PL1513-1-1', 0), (1514, 1514, 1514, 1503, 1502, 35, '2026-01-18', 'PL1514-1-1', 0),
  (1515, 1515, 1515, 1511, 1511, 45, '2026-01-19', 'PL1515-1-1', 0), (1516, 1516, 1516, 1503, 1502, 50, '2026-01-20', 'PL1516-1-1', 0);

UPDATE OrderItems oi SET oi.TransportationOrganisation = 'DHL', oi.TransportationServiceType = 'P', oi.IsPickupatWarehouse = 0 WHERE oi.OrderItemID = 1516;

INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties, StartTime) VALUES
  (1501, 1, '{"date":"2026-01-05 10:00:00","StateOptionCode":"ORDER_ACCEPTED"}', '2026-01-05 10:00:00'),
  (1502, 2, '{"date":"2026-01-06 10:00:00","StateOptionCode":"NOT_PAID"}', '2026-01-06 10:00:00');

-- Invoices, credit notes and reports: the types of invoice; an order with two suborders (S1601, completed,
-- for the old orders' invoices), an order on its own production line with a delivery note (S1602), orders to invoice
-- and credit (S1603..S1606; the missing invoices' route names the suborder numbers of S1603 and S1604), and, on the
-- shipment and WSA shop (CustomerID 45), a dispatched order (S1607); S1605 and S1607 have shipment invoices (no route
-- in this part dispatches an order).
INSERT INTO InvoiceTypes (InvoiceTypeID, Code, NumberPrefix) VALUES
  (1, 'PROFORMA_INVOICE', 'PRF'), (2, 'INVOICE', 'INV'), (3, 'DELIVERY_NOTE', 'DN'), (4, 'CREDIT_NOTE', 'CN'), (7, 'PARTIAL_PROFORMA', 'PRFINV');

INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, SalesEmail, PaymentTermsNumberOfDays) VALUES
  (1601, 'Invoice test shop', 'Invoice Test ApS', 'invoices.example.com', 'shop@invoices.example.com', 'sales@invoices.example.com', 14),
  (45, 'Shipment and WSA shop', 'Shipment WSA ApS', 'wsa.example.com', 'shop@wsa.example.com', 'sales@wsa.example.com', 30);

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight, ImageName) VALUES (1601, 'IT-1601', 1401, 1, 0.5, 'pen.png');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 1601, 'Products', 'ProductName', 'Invoice test pen'), (1, 1601, 'Products', 'ProductDescription', 'A blue ballpoint pen');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (1601, 1601, '2026-02-02', '2026-02-16'), (1602, 1601, '2026-03-02', '2026-03-16');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (1601, 1, 1000, 2, 0, 1), (1602, 1, 1000, 3, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (1601, 'S1601', 3, 1601, 'Ivan Invoicer', 'Road 1', 'Vejle', 'DK', 'Ivan Invoicer', 'Road 1', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 700, 1),
  (1602, 'S1602', 2, 1601, 'Ivan Invoicer', 'Road 2', 'Vejle', 'DK', 'Ditte Delivery', 'Road 2', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 900, 1),
  (1603, 'S1603', 2, 1601, 'Ivan Invoicer', 'Road 3', 'Vejle', 'DK', 'Ivan Invoicer', 'Road 3', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 500, 1),
  (1604, 'S1604', 2, 1601, 'Ivan Invoicer', 'Road 4', 'Vejle', 'DK', 'Ivan Invoicer', 'Road 4', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 500, 1),
  (1605, 'S1605', 2, 1601, 'Ivan Invoicer', 'Road 5', 'Vejle', 'DK', 'Ivan Invoicer', 'Road 5', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 500, 1),
  (1606, 'S1606', 2, 1601, 'Ivan Invoicer', 'Road 6', 'Vejle', 'DK', 'Ivan Invoicer', 'Road 6', 'Vejle', 'DK', 'ivan@invoices.example.com', 'ivan@invoices.example.com', '11223344', 3, 1, 25, 'en', 500, 1),
  (1607, 'S1607', 2, 45, 'Wilma Wsa', 'Road 7', 'Kolding', 'DK', 'Wilma Wsa', 'Road 7', 'Kolding', 'DK', 'wilma@wsa.example.com', 'wilma@wsa.example.com', '55667788', 3, 1, 25, 'en', 500, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (1601, 1601, 'S1601-1', 1401, '2026-02-16', 0, 0), (1602, 1601, 'S1601-2', 1401, '2026-02-16', 0, 0),
  (1603, 1602, 'S1602-1', 1401, '2026-03-16', 0, 0), (1604, 1603, 'PS-20170927-1-SUB-2', 1401, '2026-02-16', 0, 0),
  (1605, 1604, 'PS-20170927-1-SUB-3', 1401, '2026-02-16', 0, 0), (1606, 1605, 'S1605-1', 1401, '2026-02-16', 0, 0),
  (1607, 1606, 'S1606-1', 1401, '2026-02-16', 0, 0), (1608, 1607, 'S1607-1', 1401, '2026-02-16', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice) VALUES
  (1601, 1601, 1601, 'S1601-1-1', 1601, 1601, 200, 0, 2), (1602, 1601, 1602, 'S1601-2-1', 1601, 1601, 100, 0, 2),
  (1603, 1602, 1603, 'S1602-1-1', 1601, 1602, 300, 0, 3), (1604, 1603, 1604, 'S1603-1-1', 1601, 1601, 100, 0, 5),
  (1605, 1604, 1605, 'S1604-1-1', 1601, 1601, 100, 0, 5), (1606, 1605, 1606, 'S1605-1-1', 1601, 1601, 100, 0, 5),
  (1607, 1606, 1607, 'S1606-1-1', 1601, 1601, 100, 0, 5), (1608, 1607, 1608, 'S1607-1-1', 1601, 1601, 100, 0, 5);

INSERT IGNORE INTO OrderItemStates (OrderItemStateID, Code, Name, isAutomatic) VALUES
  (12, 'DISPATCHED', 'Dispatched', 0), (13, 'DELIVERED', 'Delivered', 0);

INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES
  (1603, 12, '{"date":"2026-03-16 10:00:00","StateOptionCode":"DISPATCHED"}'),
  (1606, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}'),
  (1607, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"NOT_DISPATCHED"}'),
  (1608, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}');

INSERT INTO Invoices (InvoiceID, OrderID, SubOrderID, InvoiceType, InvoiceTypeID, InvoiceNumber, isShipmentInvoice, InvoiceData, CreationDate) VALUES
  (1601, 1602, 1603, 'DELIVERY_NOTE', 3, 'DN-S1602-1', NULL, '{"OrderID":1602,"OrderIdManual":"S1602","LanguageCode":"en","OrderItems":[{"OrderItemID":1603,"OrderedQuantity":120}]}', '2026-03-16 09:00:00'),
  (1602, 1605, 1606, 'INVOICE', 2, 'INV-S1605-1', 1, '{"OrderID":1605,"OrderIdManual":"S1605","LanguageCode":"en","CustomerID":1601,"CurrencyCode":"DKK","VATPercentage":25,"OrderCurrentAmount":500,"OrderCurrentAmountWithVAT":625,"Suborders":[{"SuborderID":1606,"SuborderNumber":"S1605-1","DeliveryDate":"2026-02-16T00:00:00","SuborderTransportationCost":0,"OrderItems":[{"OrderItemID":1606,"OrderItemIdManual":"S1605-1-1","ProductID":1601,"ProductIdManual":"IT-1601","SupplierID":1401,"OrderedQuantity":100,"ProductName":"Invoice test pen","ProductImageName":"pen.png","ProductPrice":5,"OrderItemAmount":500,"OrderItemTransportationCost":0,"PiecesPerUnit":1,"isExpressOrder":false,"ProductProperties":[],"OrderLogos":[],"ProductGovernmentalCosts":[],"ProductAdditionalCosts":[]}]}]}', '2026-02-16 09:00:00'),
  (1603, 1607, 1608, 'INVOICE', 2, 'INV-S1607-1', 1, '{"OrderID":1607,"OrderIdManual":"S1607","LanguageCode":"en","CustomerID":45,"CurrencyCode":"DKK","VATPercentage":25,"OrderCurrentAmount":500,"OrderCurrentAmountWithVAT":625,"Suborders":[{"SuborderID":1608,"SuborderNumber":"S1607-1","DeliveryDate":"2026-02-16T00:00:00","SuborderTransportationCost":0,"OrderItems":[{"OrderItemID":1608,"OrderItemIdManual":"S1607-1-1","ProductID":1601,"ProductIdManual":"IT-1601","SupplierID":1401,"OrderedQuantity":100,"ProductName":"Invoice test pen","ProductImageName":"pen.png","ProductPrice":5,"OrderItemAmount":500,"OrderItemTransportationCost":0,"PiecesPerUnit":1,"isExpressOrder":false,"ProductProperties":[],"OrderLogos":[],"ProductGovernmentalCosts":[],"ProductAdditionalCosts":[]}]}]}', '2026-02-16 09:00:00');

-- Suppliers and brands: a supplier's products of one brand, for the counts per web shop
INSERT INTO Brands (BrandId, Name) VALUES (2350, 'Counted brand');
INSERT INTO Suppliers (SupplierID, Name) VALUES (2350, 'Counted supplier');
INSERT INTO Products (ProductID, ProductIdManual, SupplierID, BrandId) VALUES (2350, 'CS-2350', 2350, 2350), (2351, 'CS-2351', 2350, 2350);

-- Sign-in: an admin user and a web-shop user that share the number 2350, which no route can arrange (password Secret7x)
INSERT INTO AdminUsers (AdminUserID, Password, UserGuid, Name, Email) VALUES
  (2350, '4fd3c06a9b18dbb00052b5ee0a90151340475150', '2b0d5c2e-2350-4e6a-9c1f-000000002350', 'Ada Admin', 'ada@admin.example');
INSERT INTO Users (UserID, CustomerID, Username, Name, Email) VALUES (2350, 1401, 'ada.shop', 'Ada Shopper', 'ada@shop.example');

-- Payment-page and cancellation mails: as no route places an order, a shop with its logo, a buyer, two products and
-- two card orders not yet authorised, each with two items: S2501 is paid on the payment pages, S2502 authorised and then deleted.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, ContactNumber, Website, ImageName) VALUES
  (2501, 'Card shop', 'Card Shop ApS', 'cardshop', 'shop@cardshop.example', '44556677', 'http://cardshop.example', 'cardshop.png');

INSERT INTO Users (UserID, CustomerID, Name, Email, PhoneNumber) VALUES (2501, 2501, 'Kim Kortholder', 'kim@cardshop.example', '44556678');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, ImageName) VALUES
  (2501, 'CS-2501', 1401, 1, 'cap.png'), (2502, 'CS-2502', 1401, 1, 'bag.png');

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2501, 'Products', 'ProductName', 'Card cap'), (1, 2502, 'Products', 'ProductName', 'Card bag'),
  (1, 2501, 'Products', 'ProductDescription', 'A cotton cap'), (1, 2502, 'Products', 'ProductDescription', 'A tote bag');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (2501, 2501, '2026-05-04', '2026-05-18'), (2502, 2502, '2026-05-04', '2026-05-18');

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2501, 'S2501', 1, 2501, 2501, 'Kim Kortholder', 'Lane 1', 'Vejle', 'DK', 'Kim Kortholder', 'Lane 1', 'Vejle', 'DK', 'kim@cardshop.example', '44556678', 1, 2, 25, 'en', 450, 0),
  (2502, 'S2502', 1, 2501, 2501, 'Kim Kortholder', 'Lane 2', 'Vejle', 'DK', 'Kim Kortholder', 'Lane 2', 'Vejle', 'DK', 'kim@cardshop.example', '44556678', 1, 2, 25, 'en', 450, 0);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2501, 2501, 'S2501-1', 1401, '2026-05-18', 0, 0), (2502, 2502, 'S2502-1', 1401, '2026-05-18', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (2501, 2501, 2501, 'S2501-1-1', 2501, 2501, 50, 50), (2502, 2501, 2501, 'S2501-1-2', 2502, 2502, 100, 50),
  (2503, 2502, 2502, 'S2502-1-1', 2501, 2501, 50, 50), (2504, 2502, 2502, 'S2502-1-2', 2502, 2502, 100, 50);

-- Catalogue prices, colours, likes and reviews: no route creates products or links them to colours and categories,
-- so a supplier's two products (EUR prices), their colours, group, brand and category are seeded here.
INSERT INTO Suppliers (SupplierID, Name, QualityLevel) VALUES (2300, 'Catalogue Ceramics', 3);
INSERT INTO ProductGroups (ProductGroupID, Name, SupplierID) VALUES (2300, 'Catalogue cups', 2300);
INSERT INTO Brands (BrandId, Name) VALUES (2300, 'Catalogue brand');
INSERT INTO Categories (CategoryID) VALUES (2300);

INSERT INTO Products (ProductID, SupplierID, ProductIdManual, ImageName, CurrencyID, ProductGroupID, BrandId, MinimumOrder, VisibleDate) VALUES
  (2300, 2300, 'CC-2300', 'mug.jpg', 1, 2300, 2300, 10, '2024-01-01'), (2301, 2300, 'CC-2301', 'cup.jpg', 1, 2300, 2300, 10, '2024-01-01');

INSERT INTO ProductPrices (ProductID, MinimumQuantity, MaximumQuantity, Price) VALUES (2300, 10, 2147483647, 12.5000), (2301, 10, 2147483647, 9.9000);

INSERT INTO ProductColors (ProductColorID, SupplierID, ColorCode) VALUES (2300, 2300, '#FFFFFF'), (2301, 2300, '#000000');
INSERT INTO Products_ProductColors (ProductID, ProductColorID, MOQ) VALUES (2300, 2300, 10), (2301, 2301, 10);
INSERT INTO Products_Categories (ProductID, CategoryID, CustomerID) VALUES (2300, 2300, 0), (2301, 2300, 0);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2300, 'Products', 'ProductName', 'Catalogue mug'), (1, 2301, 'Products', 'ProductName', 'Catalogue cup'),
  (1, 2300, 'ProductColors', 'ProductColorName', 'Catalogue white'), (1, 2301, 'ProductColors', 'ProductColorName', 'Catalogue black'),
  (1, 2300, 'Categories', 'CategoryName', 'Catalogue tableware');

-- Cart prices: two DK web shops carrying a pen with one price tier (position 1), a one-colour pad print price
-- on that tier, a DK governmental cost per unit, an optional packing cost per unit with a gift box option (no route links print
-- prices and costs to a product or its tiers)
INSERT INTO Customers (CustomerID, Name, Country) VALUES (2201, 'Print shop', 'DK'), (2202, 'Fee shop', 'DK');
INSERT INTO Suppliers (SupplierID, Name, Country) VALUES (2201, 'Pen supplier', 'PL');
INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID, PiecesPerUnit, UnitWeight, TransportationOriginCountryCode,
  DeliveryWeeksFrom, DeliveryWeeksTo, MinimumOrder) VALUES
  (2201, 2201, 'PRINT-PEN', 2, 10, 0.5, 'PL', 1, 2, 10);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2201, 'Products', 'ProductName', 'Print pen'), (1, 2201, 'LogoTypes', 'LogoTypeName', 'Pad print');
INSERT INTO ProductPrices (ProductPriceID, ProductID, MinimumQuantity, MaximumQuantity, Price, ProductPricePosition) VALUES (2201, 2201, 1, 9999, 4, 1);
INSERT INTO LogoTypes (LogoTypeID, SupplierID, Code) VALUES (2201, 2201, 'PAD');
INSERT INTO ProductPrintPrices (ProductPrintPriceID, ProductPriceID, LogoTypeID, NumberOfColors, Price, SetupCost, IsDefault) VALUES (2201, 2201, 2201, 1, 1.5, 40, 1);
INSERT INTO ProductAdditionalCostTypes (ProductAdditionalCostTypeID, Code) VALUES (2201, 'PerUnit');
INSERT INTO ProductGovernmentalCosts (ProductGovernmentalCostID, SupplierID, Country) VALUES (2201, 2201, 'DK');
INSERT INTO Products_ProductGovernmentalCosts (ProductGovernmentalCostID, ProductID, Price, CurrencyID, ProductAdditionalCostTypeID) VALUES (2201, 2201, 0.2, 2, 2201);
INSERT INTO Customers_Products (CustomerID, ProductID) VALUES (2201, 2201), (2202, 2201);
INSERT INTO ProductAdditionalCosts (ProductAdditionalCostID, SupplierID) VALUES (2201, 2201);
INSERT INTO ProductAdditionalCostOptions (ProductAdditionalCostOptionID, ProductAdditionalCostID) VALUES (2201, 2201);
INSERT INTO Products_ProductAdditionalCosts (ProductAdditionalCostID, ProductID, Price, CurrencyID, ProductAdditionalCostTypeID, isOptional) VALUES (2201, 2201, 3, 2, 2201, 1);
INSERT INTO Products_ProductAdditionalCostOptions (ProductAdditionalCostOptionID, ProductID, Price) VALUES (2201, 2201, 2);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2201, 'ProductAdditionalCosts', 'AdditionalCostName', 'Packing'), (1, 2201, 'ProductAdditionalCostOptions', 'AdditionalCostOptionName', 'Gift box');

-- Orders split into suborders, partly dispatched: a shop with two buyers, a mug and a pen on their production
-- lines (and a mug line without orders); S2400 paid by invoice in two suborders, one dispatched; S2401 not yet authorised,
-- beside Sara's order placed below the mug's minimum production quantity (S2403); S2402 completed in euro, a suborder of
-- 210.00 + 117.00 and one of 210.00; a shop order number longer than ten characters (WEBSHOPORDER2404); S2405 for delivery notes;
-- S2406, whose delivery note waits at the integrated warehouse.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, SalesEmail, PaymentTermsNumberOfDays) VALUES
  (2400, 'Split order shop', 'Split Order ApS', 'split.example.com', 'shop@split.example.com', 'sales@split.example.com', 14);

INSERT INTO Users (UserID, CustomerID, Name, Email) VALUES (2400, 2400, 'Sara Splitter', 'sara@split.example.com'), (2401, 2400, 'Tom Taker', 'tom@split.example.com');

INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight, ImageName, MinimumProductionOrder) VALUES
  (2400, 'SP-2400', 1401, 1, 0.3, 'cup.jpg', 200), (2401, 'SP-2401', 1401, 1, 0.1, 'pen.png', 50);

INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2400, 'Products', 'ProductName', 'Split mug'), (1, 2401, 'Products', 'ProductName', 'Split pen');

INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (2400, 2400, '2026-02-02', '2026-02-16'), (2401, 2401, '2026-02-02', '2026-02-16'), (2402, 2400, '2026-05-04', '2026-05-18');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (2400, 1, 99, 3, 0, 1), (2400, 100, 100000, 2.1, 0, 2), (2401, 1, 100000, 1.17, 0, 1), (2402, 1, 100000, 2.1, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2400, 'S2400', 2, 2400, 2401, 'Tom Taker', 'Dock 1', 'Aalborg', 'DK', 'Tom Taker', 'Dock 1', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 2, 25, 'en', 537, 1),
  (2401, 'S2401', 1, 2400, 2401, 'Tom Taker', 'Dock 1', 'Aalborg', 'DK', 'Tom Taker', 'Dock 1', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 1, 2, 25, 'en', 150, 0),
  (2402, 'S2402', 3, 2400, 2401, 'Tom Taker', 'Dock 2', 'Aalborg', 'DK', 'Tom Taker', 'Dock 2', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 1, 25, 'en', 537, 1),
  (2403, 'S2403', 2, 2400, 2400, 'Sara Splitter', 'Dock 3', 'Aalborg', 'DK', 'Sara Splitter', 'Dock 3', 'Aalborg', 'DK', 'sara@split.example.com', 'sara@split.example.com', '24002403', 3, 2, 25, 'en', 120, 1),
  (2404, 'WEBSHOPORDER2404', 2, 2400, 2401, 'Tom Taker', 'Dock 4', 'Aalborg', 'DK', 'Tom Taker', 'Dock 4', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 2, 25, 'en', 117, 1),
  (2405, 'S2405', 2, 2400, 2401, 'Tom Taker', 'Dock 5', 'Aalborg', 'DK', 'Tom Taker', 'Dock 5', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 2, 25, 'en', 268.5, 1),
  (2406, 'S2406', 2, 2400, 2401, 'Tom Taker', 'Dock 6', 'Aalborg', 'DK', 'Tom Taker', 'Dock 6', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 2, 25, 'en', 210, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2400, 2400, 'S2400-1', 1401, '2026-02-16', 0, 0), (2401, 2400, 'S2400-2', 1401, '2026-02-16', 0, 0), (2402, 2401, 'S2401-1', 1401, '2026-02-16', 0, 0),
  (2403, 2402, 'S2402-1', 1401, '2026-02-16', 0, 0), (2404, 2402, 'S2402-2', 1401, '2026-02-16', 0, 0), (2405, 2403, 'S2403-1', 1401, '2026-02-16', 0, 0),
  (2406, 2404, 'WEBSHOPORDER2404-1', 1401, '2026-02-16', 0, 0), (2407, 2405, 'S2405-1', 1401, '2026-02-16', 0, 0), (2408, 2406, 'S2406-1', 1401, '2026-02-16', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice, isPlacedBelowMPQ) VALUES
  (2400, 2400, 2400, 'S2400-1-1', 2400, 2400, 100, 0, 2.1, 0), (2401, 2400, 2400, 'S2400-1-2', 2401, 2401, 100, 0, NULL, 0),
  (2402, 2400, 2401, 'S2400-2-1', 2400, 2400, 100, 0, 2.1, 0), (2403, 2401, 2402, 'S2401-1-1', 2400, 2400, 50, 0, 3, 0),
  (2404, 2402, 2403, 'S2402-1-1', 2400, 2400, 100, 0, 2.1, 0), (2405, 2402, 2403, 'S2402-1-2', 2401, 2401, 100, 0, 1.17, 0),
  (2406, 2402, 2404, 'S2402-2-1', 2400, 2400, 100, 0, 2.1, 0), (2407, 2403, 2405, 'S2403-1-1', 2400, 2400, 40, 0, 3, 1),
  (2408, 2404, 2406, 'WEBSHOPORDER2404-1-1', 2401, 2401, 100, 0, NULL, 0), (2409, 2405, 2407, 'S2405-1-1', 2400, 2400, 100, 0, 2.1, 0),
  (2410, 2405, 2407, 'S2405-1-2', 2401, 2401, 50, 0, NULL, 0), (2411, 2406, 2408, 'S2406-1-1', 2400, 2400, 100, 0, 2.1, 0);

INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES
  (2402, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}'), (2404, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}'),
  (2405, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}'), (2406, 12, '{"date":"2026-02-16 10:00:00","StateOptionCode":"DISPATCHED"}');

INSERT INTO Invoices (InvoiceID, OrderID, SubOrderID, InvoiceType, InvoiceTypeID, InvoiceNumber, InvoiceData, CreationDate) VALUES
  (2400, 2406, 2408, 'DELIVERY_NOTE', 3, 'DN-S2406-1-1', '{"OrderID":2406,"OrderIdManual":"S2406","LanguageCode":"en","CustomerID":2400,"OrderItems":[{"OrderItemID":2411,"OrderID":2406,"ProductID":2400,"ProductIdManual":"SP-2400","SuborderID":2408,"SuborderNumber":"S2406-1","OrderedQuantity":100}]}', '2026-02-16 09:00:00');

INSERT INTO WarehouseIntegrationSalesOrderQueue (Id, DeliveryNoteId, DeliveryNoteNumber, CustomerId, WarehouseId, MasterTrackingInfo, State, FaultResults, SalesOrderItemResultQuanties) VALUES
  (2400, 2400, 'DN-S2406-1-1', 2400, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]', '[]');

-- Orders read from the data: no route places an order, so a shop's two orders are seeded with what an order item
-- carries. S2101 holds two items on one priced production line of its supplier, the first with a printed logo in two colours,
-- a chosen product option and a governmental cost; the line's price carries the shop's own supplier profit and EvraFen commission,
-- and the shop takes its general customer fee (since January) on every price. S2102 is completed, sent to Sweden and holds an express item of another supplier with its tracking number.
-- The program names the dispatched option of the DISPATCHED state by ID 21 (SetWSADispatchedToShipmentInoviceAsPaid).
UPDATE OrderItemStateOptions SET OrderItemStateOptionID = 21 WHERE OrderItemStateOptionID = 8;
UPDATE Translations SET ObjectID = 21 WHERE ObjectType = 'OrderItemStateOptions' AND ObjectID = 8;

INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail) VALUES
  (2101, 'Logo print shop', 'Logo Print ApS', 'logoprint.example.com', 'shop@logoprint.example.com');
INSERT INTO Users (UserID, CustomerID, Name, Email, PhoneNumber) VALUES
  (2101, 2101, 'Petra Printer', 'petra@logoprint.example.com', '20212021'), (2102, 2101, 'Sven Svensson', 'sven@logoprint.example.com', '20212022');
INSERT INTO Suppliers (SupplierID, Name, Address, City, PostalCode, Country) VALUES
  (2101, 'Cap maker', 'Factory road 1', 'Odense', '5000', 'DK'), (2102, 'Bag maker', 'Mill road 2', 'Malmo', '21100', 'SE');
INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight) VALUES
  (2101, 'LC-2101', 2101, 1, 0.1), (2102, 'LB-2102', 2102, 1, 0.3);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2101, 'Products', 'ProductName', 'Logo cap'), (1, 2102, 'Products', 'ProductName', 'Logo bag'),
  (1, 2101, 'ProductProperties', 'PropertyName', 'Fabric'), (1, 2101, 'ProductOptions', 'ProductOptionName', 'Cotton'),
  (1, 2101, 'ProductGovernmentalCosts', 'GovernmentalCostName', 'Recycling fee'), (1, 2101, 'LogoTypes', 'LogoTypeName', 'Embroidery');
INSERT INTO ProductProperties (ProductPropertyID, SupplierID) VALUES (2101, 2101);
INSERT INTO ProductOptions (ProductOptionID, ProductPropertyID) VALUES (2101, 2101);
INSERT INTO ProductGovernmentalCosts (ProductGovernmentalCostID, SupplierID, Country) VALUES (2101, 2101, 'DK');
INSERT INTO LogoTypes (LogoTypeID, SupplierID, Code) VALUES (2101, 2101, 'EMBROIDERY');
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (2101, 2101, '2026-04-01', '2026-04-15'), (2102, 2102, '2026-03-01', '2026-03-10');
INSERT INTO ProductionLinePrices (ProductionLinePriceID, ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (2101, 2101, 1, 1000, 10, 0, 1), (2102, 2102, 1, 1000, 20, 0, 1);
INSERT INTO ProductionLinePrintPrices (ProductionLinePriceID, LogoTypeID, NumberOfColors, Price, SetupCost) VALUES (2101, 2101, 2, 2, 50);
INSERT INTO ProductionLinePriceSupplierProfits (ProductionLinePriceID, CustomerID, SupplierProfitPercentage) VALUES (2101, 2101, 10);
INSERT INTO ProductionLinePriceEvraFenCommissions (ProductionLinePriceID, CustomerID, EvraFenCommissionPercentage) VALUES (2101, 2101, 5);
INSERT INTO CustomerFee (CustomerFeeID, CustomerID, ChildCustomerID, ValidFrom, ValidTo) VALUES (2101, 2101, NULL, '2026-01-01', '9999-12-31');
INSERT INTO CustomerFeeRates (CustomerFeeID, Percentage, ProductPricePosition) VALUES (2101, 20, 1);
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderCreationDate, isAuthorized) VALUES
  (2101, 'S2101', 2, 2101, 2101, 'Petra Printer', 'Print street 1', 'Aalborg', 'DK', 'Petra Printer', 'Print street 1', 'Aalborg', 'DK',
   'petra@logoprint.example.com', '20212021', 3, 2, 25, 'en', '2026-03-20 10:00:00', 1),
  (2102, 'S2102', 3, 2101, 2102, 'Sven Svensson', 'Bag street 2', 'Lund', 'SE', 'Sven Svensson', 'Bag street 2', 'Lund', 'SE',
   'sven@logoprint.example.com', '20212022', 3, 2, 25, 'en', '2026-02-20 10:00:00', 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2101, 2101, 'S2101-1', 2101, '2026-04-15', 0, 0), (2102, 2102, 'S2102-1', 2102, '2026-03-10', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost,
  isExpressOrder, TrackingNumber, ShippingCompany) VALUES
  (2101, 2101, 2101, 'S2101-1-1', 2101, 2101, 100, 40, 0, NULL, NULL), (2102, 2101, 2101, 'S2101-1-2', 2101, 2101, 50, 60, 0, NULL, NULL),
  (2103, 2102, 2102, 'S2102-1-1', 2102, 2102, 30, 0, 1, 'TRK-2103', 'UPS');
INSERT INTO OrderItems_ProductOptions (OrderItemID, ProductPropertyID, ProductOptionID) VALUES (2101, 2101, 2101);
INSERT INTO OrderItems_ProductGovernmentalCosts (OrderItemID, ProductGovernmentalCostID, ProductAdditionalCostTypeID, Price) VALUES (2101, 2101, 1, 0.5);
INSERT INTO OrderLogos (OrderLogoID, OrderItemID, LogoTypeID, NumberOfColors, FileName, Comment) VALUES (2101, 2101, 2101, 2, 'cap-logo.png', 'Left side');
INSERT INTO OrderLogoColors (OrderLogoColorID, OrderLogoID, Color) VALUES (2101, 2101, 'Red'), (2102, 2101, 'White');

-- Orders on a line's price tiers: no route places an order, so a shop's order S2150 holds two items of 40 and
-- 50 bags in one suborder on a line priced 8.00 below 100 pieces and 6.00 from 100 (the first item is dispatched, on a date
-- written as the program writes it), and in a second suborder a bottle kept in stock (an ISP).
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail) VALUES (2150, 'Tier shop', 'Tier ApS', 'tier.example.com', 'shop@tier.example.com');
INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight, isInternalStockProduct) VALUES
  (2150, 'TB-2150', 2101, 1, 0.2, 0), (2151, 'TB-2151', 2102, 1, 0.5, 1);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (1, 2150, 'Products', 'ProductName', 'Tier bag');
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (2150, 2150, '2026-06-01', '2026-06-15'), (2151, 2151, '2026-06-01', '2026-06-15');
INSERT INTO ProductionLinePrices (ProductionLinePriceID, ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES
  (2150, 2150, 1, 99, 8, 0, 1), (2151, 2150, 100, 10000, 6, 0, 2), (2152, 2151, 1, 10000, 12, 0, 1);
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, isAuthorized) VALUES
  (2150, 'S2150', 2, 2150, 'Karen Kunde', 'Havnegade 1', 'Aarhus', 'DK', 'Karen Kunde', 'Havnegade 1', 'Aarhus', 'DK', 'karen@tier.example.com', 3, 2, 25, 'en', 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2150, 2150, 'S2150-1', 2101, '2026-06-15', 0, 0), (2151, 2150, 'S2150-2', 2102, '2026-06-15', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (2150, 2150, 2150, 'S2150-1-1', 2150, 2150, 40, 0), (2151, 2150, 2150, 'S2150-1-2', 2150, 2150, 50, 0),
  (2152, 2150, 2151, 'S2150-2-1', 2151, 2151, 20, 0);
INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties) VALUES (2150, 12, '{"date":"2026-06-16T09:30:00Z","StateOptionCode":"DISPATCHED"}');

-- Cart prices: two child shops of the print shop 2201 carrying its pen, the second being the pen's supplier itself
INSERT INTO Customers (CustomerID, Name, Country, ParentCustomerID, SupplierID) VALUES (2250, 'Child print shop', 'DK', 2201, NULL), (2251, 'Supplier child shop', 'DK', 2201, 2201);
INSERT INTO Customers_Products (CustomerID, ProductID) VALUES (2250, 2201), (2251, 2201);

-- Danish order mails: a Danish buyer's EUR card order S2550 with three items in two suborders of two suppliers;
-- the products are named in English and Danish, the mug has no description.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, ContactNumber, Website, ImageName) VALUES
  (2550, 'Tryk butik', 'Tryk Butik ApS', 'trykbutik', 'shop@tryk.example', '11223344', 'http://tryk.example', 'tryk.png');
INSERT INTO Users (UserID, CustomerID, Name, Email, PhoneNumber) VALUES (2550, 2550, 'Mette Madsen', 'mette@tryk.example', '11223345');
INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, ImageName) VALUES
  (2550, 'TB-2550', 1401, 1, 'mug.png'), (2551, 'TB-2551', 2300, 1, 'pen.png'), (2552, 'TB-2552', 2300, 1, 'cup.png');
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2550, 'Products', 'ProductName', 'Print mug'), (2, 2550, 'Products', 'ProductName', 'Trykt krus'),
  (1, 2551, 'Products', 'ProductName', 'Print pen'), (2, 2551, 'Products', 'ProductName', 'Trykt kuglepen'),
  (1, 2552, 'Products', 'ProductName', 'Print cup'), (2, 2552, 'Products', 'ProductName', 'Trykt kop'),
  (2, 2551, 'Products', 'ProductDescription', 'En blå kuglepen'), (2, 2552, 'Products', 'ProductDescription', 'En hvid kop');
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES
  (2550, 2550, '2026-05-04', '2026-05-18'), (2551, 2551, '2026-05-04', '2026-05-20'), (2552, 2552, '2026-05-04', '2026-05-20');
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2550, 'S2550', 1, 2550, 2550, 'Mette Madsen', 'Vej 1', 'Odense', 'DK', 'Mette Madsen', 'Vej 1', 'Odense', 'DK', 'mette@tryk.example', '11223345', 1, 1, 25, 'da', 1234.5, 0);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2550, 2550, 'S2550-1', 1401, '2026-05-18', 10, 0), (2551, 2550, 'S2550-2', 2300, '2026-05-20', 20, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (2550, 2550, 2550, 'S2550-1-1', 2550, 2550, 30, 5), (2551, 2550, 2551, 'S2550-2-1', 2551, 2551, 200, 5), (2552, 2550, 2551, 'S2550-2-2', 2552, 2552, 40, 5);
-- and S2560 of the dispatch shop, sent by DHL and dispatched as a whole order.
INSERT INTO Orders (OrderID, OrderIdManual, CustomerID, UserCompanyName, InvoiceRecipient, InvoiceCountry, DeliveryRecipient, DeliveryCountry, DeliveryAddress,
  DeliveryCity, DeliveryPostalCode, PaymentTypeID, isPaymentReceived, LanguageCode, isAuthorized, OrderCreationDate, OrderStatusID, CurrencyID, VATPercentage, OrderAmount, Email) VALUES
  (2560, 'S2560', 1504, 'Dispatch ApS', 'Dora Dispatch', 'DK', 'Dora Dispatch', 'DK', 'Havnegade 2', 'Odense', '5000', 3, 1, 'en', 1, '2026-01-20', 2, 1, 25, 125, 'buyer@lines.example.com');
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, TransportationCost, TransportationHandlingCost, DeliveryDate) VALUES (2560, 2560, 'S2560-1', 1501, 0, 0, '2030-04-20');
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, ProductID, ProductionLineID, Quantity, OrderItemCreationDate, OrderItemIdManual, TransportationCost,
  TransportationOrganisation, TransportationServiceType, IsPickupatWarehouse) VALUES (2560, 2560, 2560, 1503, 1502, 50, '2026-01-20', 'S2560-1-1', 0, 'DHL', 'P', 0);

-- Catalogue: Poland's Danish name, which the catalogue answers as a product's origin on Danish routes
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (2, 8, 'Countries', 'CountryName', 'Polen');
-- and a product whose own 5% discount ended in 2025, which a shop gives a discount of its own (no route sets a product's discount)
INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID, ProductDiscountPercentage, ProductDiscountEndDate) VALUES (2370, 2300, 'CC-2370', 1, 5, '2025-01-01');
-- and a product with two production lines still to be produced (no route creates a production line that is not locked)
INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID) VALUES (2371, 2300, 'CC-2371', 1);
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (2371, 2371, '2030-03-01', '2030-03-15'), (2372, 2371, '2030-05-01', '2030-05-15');
-- its two price tiers (4 and 3 EUR), a colour and a category of its own (no route links them)
INSERT INTO Categories (CategoryID) VALUES (2371);
INSERT INTO ProductPrices (ProductID, MinimumQuantity, MaximumQuantity, Price) VALUES (2371, 10, 99, 4.0000), (2371, 100, 2147483647, 3.0000);
INSERT INTO ProductColors (ProductColorID, SupplierID, ColorCode) VALUES (2371, 2300, '#0000FF');
INSERT INTO Products_ProductColors (ProductID, ProductColorID, MOQ) VALUES (2371, 2371, 10);
INSERT INTO Products_Categories (ProductID, CategoryID, CustomerID) VALUES (2371, 2371, 0);

-- An order in pounds: S2450, its proforma invoice of two suborders with their transport.
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2450, 'S2450', 2, 2400, 2401, 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 5, 20, 'en', 480, 1);

INSERT INTO Invoices (InvoiceID, OrderID, SubOrderID, InvoiceType, InvoiceTypeID, InvoiceNumber, InvoiceData, CreationDate) VALUES
  (2450, 2450, NULL, 'PROFORMA_INVOICE', 1, 'PRF-S2450-1', '{"OrderID":2450,"OrderIdManual":"S2450","LanguageCode":"en","CustomerID":2400,"CurrencyCode":"GBP","VATPercentage":20,"OrderCurrentAmount":480,"OrderCurrentAmountWithVAT":576,"Suborders":[{"SuborderID":2450,"SuborderNumber":"S2450-1","SuborderTransportationCost":10,"SuborderAmountWithTransportationCost":310,"SuborderAmountWithTransportationCostAndVAT":372,"OrderItems":[{"OrderItemID":2450,"ProductID":2401,"ProductIdManual":"SP-2401","OrderedQuantity":200,"ProductName":"Split pen","ProductPrice":1.5,"OrderItemAmount":300,"PiecesPerUnit":1,"isExpressOrder":false,"ProductProperties":[],"OrderLogos":[],"ProductGovernmentalCosts":[],"ProductAdditionalCosts":[]}]},{"SuborderID":2451,"SuborderNumber":"S2450-2","SuborderTransportationCost":20,"SuborderAmountWithTransportationCost":170,"SuborderAmountWithTransportationCostAndVAT":204,"OrderItems":[{"OrderItemID":2451,"ProductID":2401,"ProductIdManual":"SP-2401","OrderedQuantity":100,"ProductName":"Split pen","ProductPrice":1.5,"OrderItemAmount":150,"PiecesPerUnit":1,"isExpressOrder":false,"ProductProperties":[],"OrderLogos":[],"ProductGovernmentalCosts":[],"ProductAdditionalCosts":[]}]}]}', '2026-03-02 09:00:00');

-- S2451 in two suborders, pens on their own line; the warehouse has in its queue the first delivery note of the order by its number
-- (DN-S2451-1; the note itself, and so its id, is made through the route).
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (2450, 2401, '2026-03-02', '2026-03-16');

INSERT INTO ProductionLinePrices (ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES (2450, 1, 100000, 1.5, 0, 1);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2451, 'S2451', 2, 2400, 2401, 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 5, 20, 'en', 450, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2452, 2451, 'S2451-1', 1401, '2026-03-16', 0, 0), (2453, 2451, 'S2451-2', 1401, '2026-03-16', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice, isPlacedBelowMPQ) VALUES
  (2452, 2451, 2452, 'S2451-1-1', 2401, 2450, 200, 0, 1.5, 0), (2453, 2451, 2453, 'S2451-2-1', 2401, 2450, 100, 0, 1.5, 0);

INSERT INTO WarehouseIntegrationSalesOrderQueue (Id, DeliveryNoteId, DeliveryNoteNumber, CustomerId, WarehouseId, MasterTrackingInfo, State, FaultResults, SalesOrderItemResultQuanties) VALUES
  (2450, 0, 'DN-S2451-1', 2400, 1801, '{"TransporterName":null,"TrackingUrls":[]}', 2, '[]', '[]');

-- S2455 in Danish, of the pen whose texts are in English only (no description).
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2455, 'S2455', 2, 2400, 2401, 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'Tom Taker', 'Dock 9', 'Aalborg', 'DK', 'tom@split.example.com', 'tom@split.example.com', '24002400', 3, 2, 25, 'da', 150, 1);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2455, 2455, 'S2455-1', 1401, '2026-03-16', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice, isPlacedBelowMPQ) VALUES
  (2455, 2455, 2455, 'S2455-1-1', 2401, 2450, 100, 0, 1.5, 0);

-- Catalogue prices with a shop's fees: a supplier's product, 5.00 EUR from 10 pieces, in white
-- (no route creates a product or links a colour to it), which a test's shop takes with a fee of its own.
INSERT INTO Suppliers (SupplierID, Name) VALUES (2660, 'Fee tote supplier');
INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID, MinimumOrder, VisibleDate) VALUES (2660, 2660, 'CC-2660', 1, 10, '2024-01-01');
INSERT INTO ProductPrices (ProductPriceID, ProductID, MinimumQuantity, MaximumQuantity, Price, ProductPricePosition) VALUES (2660, 2660, 10, 2147483647, 5.0000, 1);
INSERT INTO ProductColors (ProductColorID, SupplierID, ColorCode) VALUES (2660, 2660, '#FAFAFA');
INSERT INTO Products_ProductColors (ProductID, ProductColorID, MOQ) VALUES (2660, 2660, 10);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2660, 'Products', 'ProductName', 'Fee tote'), (1, 2660, 'ProductColors', 'ProductColorName', 'Fee white');

-- An order's life: no route places an order, so a gift shop's order FJ2600 in kroner holds 40
-- tees with a two-colour print and a bottle deposit (a governmental cost of the order), in a second suborder one tee ordered as a
-- sample (the tee may be ordered as a sample at 5.00), both on the tee's production line priced 4.50 from one piece.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail) VALUES (2600, 'Fjord gifts', 'Fjord Gaver ApS', 'fjordgaver.example.com', 'shop@fjordgaver.example.com');
INSERT INTO Suppliers (SupplierID, Name, Country) VALUES (2600, 'Baltic textiles', 'LV');
INSERT INTO Products (ProductID, ProductIdManual, SupplierID, PiecesPerUnit, UnitWeight, ImageName, AllowOrderSampleWithoutLogo, SampleWithoutLogoPrice) VALUES
  (2600, 'BT-2600', 2600, 1, 0.2, 'tee.png', 1, 5);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES
  (1, 2600, 'Products', 'ProductName', 'Harbour tee'), (1, 2600, 'LogoTypes', 'LogoTypeName', 'Screen print'),
  (1, 2600, 'ProductGovernmentalCosts', 'GovernmentalCostName', 'Bottle deposit');
INSERT INTO LogoTypes (LogoTypeID, SupplierID, Code) VALUES (2600, 2600, 'SCREEN');
INSERT INTO ProductGovernmentalCosts (ProductGovernmentalCostID, SupplierID, Country) VALUES (2600, 2600, 'DK');
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (2600, 2600, '2030-09-05', '2030-09-22');
INSERT INTO ProductionLinePrices (ProductionLinePriceID, ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES (2600, 2600, 1, 100000, 4.5, 0, 1);
INSERT INTO ProductionLinePrintPrices (ProductionLinePriceID, LogoTypeID, NumberOfColors, Price, SetupCost) VALUES (2600, 2600, 2, 0.6, 35);
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, isAuthorized) VALUES
  (2600, 'FJ2600', 2, 2600, 'Mette Holm', 'Kajen 4', 'Esbjerg', 'DK', 'Mette Holm', 'Kajen 4', 'Esbjerg', 'DK', 'mette@fjordgaver.example.com', 3, 2, 25, 'en', 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2600, 2600, 'FJ2600-1', 2600, '2030-09-22', 0, 0), (2601, 2600, 'FJ2600-2', 2600, '2030-09-22', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, isSampleWithoutLogo) VALUES
  (2600, 2600, 2600, 'FJ2600-1-1', 2600, 2600, 40, 0, 0), (2601, 2600, 2601, 'FJ2600-2-1', 2600, 2600, 1, 0, 1);
INSERT INTO OrderItems_ProductGovernmentalCosts (OrderItemID, ProductGovernmentalCostID, ProductAdditionalCostTypeID, Price) VALUES (2600, 2600, 1, 3);
INSERT INTO OrderLogos (OrderLogoID, OrderItemID, LogoTypeID, NumberOfColors, FileName) VALUES (2600, 2600, 2600, 2, 'fjord-logo.png');
INSERT INTO OrderLogoColors (OrderLogoColorID, OrderLogoID, Color) VALUES (2600, 2600, 'Navy'), (2601, 2600, 'Gold');
-- and the Danish buyer Jens's order FJ2602 of 30 tees printed in one colour.
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (2, 2600, 'LogoTypes', 'LogoTypeName', 'Serigrafi');
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, isAuthorized) VALUES
  (2602, 'FJ2602', 2, 2600, 'Jens Lund', 'Strandvej 9', 'Ribe', 'DK', 'Jens Lund', 'Strandvej 9', 'Ribe', 'DK', 'jens@fjordgaver.example.com', 3, 2, 25, 'da', 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES (2602, 2602, 'FJ2602-1', 2600, '2030-09-22', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES (2602, 2602, 2602, 'FJ2602-1-1', 2600, 2600, 30, 0);
INSERT INTO OrderLogos (OrderLogoID, OrderItemID, LogoTypeID, NumberOfColors, FileName) VALUES (2602, 2602, 2600, 1, 'ribe-logo.png');

-- Languages, users and mails: a Danish bakery's shop with no logo uploaded yet, its buyer and a card order B2700
-- of two items of the pen on its priced line, authorised and then deleted.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, ContactNumber, Website, Country) VALUES
  (2700, 'Bageriet', 'Bageriet ApS', 'bageriet', 'kontakt@bageriet.example', '70101010', 'http://bageriet.example', 'DK');

INSERT INTO Users (UserID, CustomerID, Name, Email, PhoneNumber, LanguageID) VALUES (2700, 2700, 'Søren Kjær', 'soren@bageriet.example', '23456789', 2);

INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, UserID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry,
  DeliveryRecipient, DeliveryAddress, DeliveryCity, DeliveryCountry, Email, PhoneNumber, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode,
  OrderAmount, isAuthorized) VALUES
  (2700, 'B2700', 1, 2700, 2700, 'Søren Kjær', 'Torvet 3', 'Vejle', 'DK', 'Søren Kjær', 'Torvet 3', 'Vejle', 'DK', 'soren@bageriet.example', '23456789', 1, 2, 25, 'da', 1062.5, 0);

INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2700, 2700, 'B2700-1', 1401, '2027-01-20', 0, 0);

INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost, AdjustedProductPrice) VALUES
  (2700, 2700, 2700, 'B2700-1-1', 2401, 2450, 250, 0, 2.8), (2701, 2700, 2700, 'B2700-1-2', 2401, 2450, 60, 0, 2.5);

-- Dispatch and documents: no route places an order, so a Swedish shop's buyer, paying by invoice on
-- the shop's 30 days, has an order NW2750 in pounds of 80 pens on their own line priced 2.50, dispatched in parts.
INSERT INTO Customers (CustomerID, Name, CompanyName, DomainName, ContactEmail, SalesEmail, PaymentTermsNumberOfDays) VALUES
  (2750, 'Nordic wares', 'Nordic Wares AB', 'nordicwares.example.com', 'shop@nordicwares.example.com', 'sales@nordicwares.example.com', 30);
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (2750, 2401, '2026-02-02', '2026-02-16');
INSERT INTO ProductionLinePrices (ProductionLinePriceID, ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES (2750, 2750, 1, 100000, 2.5, 0, 1);
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceAddress, InvoiceCity, InvoiceCountry, DeliveryRecipient, DeliveryAddress,
  DeliveryCity, DeliveryCountry, Email, InvoiceRecipientEmail, DeliveryEmail, PaymentTypeID, CurrencyID, VATPercentage, LanguageCode, OrderAmount, isAuthorized) VALUES
  (2750, 'NW2750', 2, 2750, 'Sara Berg', 'Storgatan 1', 'Malmo', 'SE', 'Sara Berg', 'Storgatan 1', 'Malmo', 'SE', 'sara@nordicwares.example.com',
   'sara@nordicwares.example.com', 'sara@nordicwares.example.com', 3, 5, 25, 'en', 200, 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (2750, 2750, 'NW2750-1', 1401, '2026-02-16', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (2750, 2750, 2750, 'NW2750-1-1', 2401, 2750, 80, 0);

-- Price settings: a Swedish gift shop carrying a German supplier's mug priced in euros (6.00 from
-- 50 pieces), kept in a stock of a logistics vendor in Malmo whose handling price a test sets through the warehouse route (no route
-- creates a product or puts it in a warehouse)
INSERT INTO Customers (CustomerID, Name, Country) VALUES (2850, 'Swedish gift shop', 'SE');
INSERT INTO Suppliers (SupplierID, Name, Country) VALUES (2850, 'Mug supplier', 'DE');
INSERT INTO LogisticsVendors (LogisticsVendorID, Name, City, CustomerID) VALUES (2850, 'Nordic logistics', 'Malmo', 2850);
INSERT INTO Warehouses (WarehouseID, LogisticsVendorID, Name, City) VALUES (2850, 2850, 'Malmo stock', 'Malmo');
INSERT INTO Products (ProductID, SupplierID, ProductIdManual, CurrencyID, PiecesPerUnit, UnitWeight, TransportationOriginCountryCode, MinimumOrder,
  WarehouseID, VisibleDate) VALUES
  (2850, 2850, 'MUG-2850', 1, 25, 8, 'DE', 50, 2850, '2024-01-01');
INSERT INTO ProductPrices (ProductPriceID, ProductID, MinimumQuantity, MaximumQuantity, Price, ProductPricePosition) VALUES (2850, 2850, 50, 2147483647, 6, 1);
INSERT INTO Customers_Products (CustomerID, ProductID) VALUES (2850, 2850);
INSERT INTO Translations (LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue) VALUES (1, 2850, 'Products', 'ProductName', 'Gift mug');

-- Extra profit: no route places an order, so a child shop of a partner shop has an order XP3601 in euros of two items of the
-- order test mug on a line priced 10.00, on which the partner's own fee is 19.05 %.
INSERT INTO Customers (CustomerID, Name, CompanyName) VALUES (3601, 'Partner shop', 'Partner ApS');
INSERT INTO Customers (CustomerID, Name, ParentCustomerID) VALUES (3602, 'Partner child shop', 3601);
INSERT INTO ProductionLines (ProductionLineID, ProductID, ProductionDate, DeliveryDate) VALUES (3601, 1401, '2026-03-02', '2026-03-16');
INSERT INTO ProductionLinePrices (ProductionLinePriceID, ProductionLineID, MinimumQuantity, MaximumQuantity, Price, isFixedPrice, ProductPricePosition) VALUES (3601, 3601, 1, 100000, 10, 0, 1);
INSERT INTO ProductionLinePriceCustomerFees (ProductionLinePriceID, CustomerID, CustomerFeePercentage) VALUES (3601, 3601, 19.05);
INSERT INTO Orders (OrderID, OrderIdManual, OrderStatusID, CustomerID, InvoiceRecipient, InvoiceCountry, DeliveryCountry, Email, PaymentTypeID,
  CurrencyID, VATPercentage, LanguageCode, OrderCreationDate, isAuthorized) VALUES
  (3601, 'XP3601', 2, 3602, 'Per Partner', 'DK', 'DK', 'per@partner.example.com', 3, 1, 25, 'en', '2026-03-01 10:00:00', 1);
INSERT INTO Suborders (SuborderID, OrderID, SuborderNumber, SupplierID, DeliveryDate, TransportationCost, TransportationHandlingCost) VALUES
  (3601, 3601, 'XP3601-1', 1401, '2026-03-16', 0, 0);
INSERT INTO OrderItems (OrderItemID, OrderID, SuborderID, OrderItemIdManual, ProductID, ProductionLineID, Quantity, TransportationCost) VALUES
  (3601, 3601, 3601, 'XP3601-1-1', 1401, 3601, 100, 0), (3602, 3601, 3601, 'XP3601-1-2', 1401, 3601, 50, 0);
