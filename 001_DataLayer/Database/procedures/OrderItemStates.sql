-- Procedures of the order item states, dispatch and tracking, production line states, production lines
-- and their overview, details and widget.
DELIMITER //

-- 1 waiting for production, 2 production started, 3 production completed, 4 dispatched (every order item of the line dispatched)
CREATE FUNCTION GetProductionLineStateID(PLID INT) RETURNS INT READS SQL DATA
BEGIN
  DECLARE items INT;
  DECLARE dispatched INT;
  DECLARE started BOOLEAN;
  DECLARE completed BOOLEAN;
  SELECT pl.isProductionStarted, pl.isProductionCompleted INTO started, completed FROM ProductionLines pl WHERE pl.ProductionLineID = PLID;
  SELECT COUNT(*), SUM(EXISTS (SELECT 1 FROM OrderItems_OrderItemStates x JOIN OrderItemStates s ON s.OrderItemStateID = x.OrderItemStateID
      WHERE x.OrderItemID = oi.OrderItemID AND s.Code = 'DISPATCHED' AND x.isDeleted = 0
        AND JSON_VALUE(x.Properties, '$.StateOptionCode') = 'DISPATCHED'))
  INTO items, dispatched
  FROM OrderItems oi WHERE oi.ProductionLineID = PLID AND oi.isDeleted = 0;
  RETURN CASE WHEN items > 0 AND items = dispatched THEN 4 WHEN completed THEN 3 WHEN started THEN 2 ELSE 1 END;
END //

CREATE FUNCTION GetNumberOfOrdersByProductionLineIDAndCustomerID(PLID INT, CID INT) RETURNS INT READS SQL DATA
BEGIN
  RETURN (SELECT COUNT(DISTINCT o.OrderID) FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID
    WHERE oi.ProductionLineID = PLID AND oi.isDeleted = 0 AND o.isDeleted = 0 AND o.CustomerID <> CID);
END //

CREATE FUNCTION IsProductionLineUpdated(PLID INT) RETURNS BOOLEAN READS SQL DATA
BEGIN
  RETURN EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductionLineID = PLID AND pl.LastUpdateDate IS NOT NULL);
END //

-- Order item states

CREATE PROCEDURE getAllOrderItemStates(IN LanguageCode VARCHAR(10), IN RoleCode VARCHAR(50), IN CustomerID INT, IN UserSupplierID INT,
  IN UserUndersupplierID INT, IN DistributorUserID INT, IN IsFrontOrderbyname BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS StateOrders;
  CREATE TEMPORARY TABLE StateOrders AS
  SELECT x.OrderItemStateID, JSON_VALUE(x.Properties, '$.StateOptionCode') AS StateOptionCode, o.OrderID, o.PaymentAuthorizationStatusID
  FROM Orders o
  JOIN OrderItems oi ON oi.OrderID = o.OrderID AND oi.isDeleted = 0
  JOIN Products p ON p.ProductID = oi.ProductID
  LEFT JOIN OrderItems_OrderItemStates x ON x.OrderItemID = oi.OrderItemID AND x.isDeleted = 0
  WHERE o.isDeleted = 0
    AND (CustomerID IS NULL OR o.CustomerID = CustomerID)
    AND (UserSupplierID IS NULL OR p.SupplierID = UserSupplierID)
    AND (UserUndersupplierID IS NULL OR p.UndersupplierID = UserUndersupplierID)
    AND (DistributorUserID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductRoles pr JOIN Users_ProductRoles ur ON ur.ProductRoleID = pr.ProductRoleID
                                              WHERE pr.ProductID = oi.ProductID AND ur.UserID = DistributorUserID));

  -- a state kept for some roles is listed to those roles only
  SELECT s.OrderItemStateID, s.isAutomatic, s.isDeleted, s.Code AS StateCode,
    (SELECT COUNT(DISTINCT so.OrderID) FROM StateOrders so WHERE so.OrderItemStateID = s.OrderItemStateID) AS NumOfOrders
  FROM OrderItemStates s
  LEFT JOIN Translations t ON t.ObjectType = 'OrderItemStates' AND t.ObjectID = s.OrderItemStateID AND t.PropertyName = 'OrderItemStateName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(LanguageCode, 'en'))
  WHERE s.isDeleted = 0
    AND (NOT EXISTS (SELECT 1 FROM OrderItemStateRoles r WHERE r.OrderItemStateID = s.OrderItemStateID)
         OR EXISTS (SELECT 1 FROM OrderItemStateRoles r WHERE r.OrderItemStateID = s.OrderItemStateID AND r.RoleCode = RoleCode))
  ORDER BY CASE WHEN IFNULL(IsFrontOrderbyname, 0) = 1 THEN t.PropertyValue END, s.OrderItemStateID;

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'OrderItemStates' AND (LanguageCode IS NULL OR l.Code = LanguageCode);

  SELECT op.OrderItemStateID, op.OrderItemStateOptionID, op.isDeleted, op.Code AS StateOptionCode, IFNULL(t.PropertyValue, op.Code) AS StateOptionName,
    (SELECT COUNT(DISTINCT so.OrderID) FROM StateOrders so WHERE so.OrderItemStateID = op.OrderItemStateID AND so.StateOptionCode = op.Code) AS NumOfOrders
  FROM OrderItemStateOptions op
  LEFT JOIN Translations t ON t.ObjectType = 'OrderItemStateOptions' AND t.ObjectID = op.OrderItemStateOptionID AND t.PropertyName = 'OrderItemStateOptionName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(LanguageCode, 'en'))
  WHERE op.isDeleted = 0
  ORDER BY op.OrderItemStateOptionID;

  SELECT pas.PaymentAuthorizationStatusID, pas.Code,
    (SELECT COUNT(DISTINCT so.OrderID) FROM StateOrders so WHERE so.PaymentAuthorizationStatusID = pas.PaymentAuthorizationStatusID) AS NumOfOrders
  FROM PaymentAuthorizationStatuses pas ORDER BY pas.PaymentAuthorizationStatusID;

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'PaymentAuthorizationStatuses' AND (LanguageCode IS NULL OR l.Code = LanguageCode);

  SELECT s.OrderItemStateID, REPLACE(REPLACE(s.Code, '_STARTED', '_NOT_STARTED'), '_COMPLETED', '_NOT_COMPLETED') AS StateCode,
    CONCAT('Not ', LOWER(IFNULL(t.PropertyValue, s.Code))) AS StateName,
    (SELECT COUNT(DISTINCT so.OrderID) FROM StateOrders so WHERE NOT EXISTS (SELECT 1 FROM StateOrders x
      WHERE x.OrderID = so.OrderID AND x.OrderItemStateID = s.OrderItemStateID)) AS NumOfOrders
  FROM OrderItemStates s
  LEFT JOIN Translations t ON t.ObjectType = 'OrderItemStates' AND t.ObjectID = s.OrderItemStateID AND t.PropertyName = 'OrderItemStateName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(LanguageCode, 'en'))
  WHERE s.Code IN ('PRODUCTION_STARTED', 'PRODUCTION_COMPLETED')
  UNION ALL
  SELECT s.OrderItemStateID, 'DELIVERY_NOTE_NOT_GENERATED', CONCAT('Not ', LOWER(IFNULL(t.PropertyValue, s.Code))),
    (SELECT COUNT(DISTINCT so.OrderID) FROM StateOrders so WHERE NOT EXISTS (SELECT 1 FROM StateOrders x
      WHERE x.OrderID = so.OrderID AND x.OrderItemStateID = s.OrderItemStateID))
  FROM OrderItemStates s
  LEFT JOIN Translations t ON t.ObjectType = 'OrderItemStates' AND t.ObjectID = s.OrderItemStateID AND t.PropertyName = 'OrderItemStateName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(LanguageCode, 'en'))
  WHERE s.Code = 'DELIVERY_NOTE_GENERATED';

  DROP TEMPORARY TABLE StateOrders;
END //

CREATE PROCEDURE getOrderItemStates(IN LanguageCode VARCHAR(10), IN OrderItemId INT, IN RoleCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT x.OrderItemID, x.OrderItemStateID, s.isAutomatic, x.isDeleted, s.Code AS StateCode, x.Properties, x.StartTime, x.UpdateTime, x.EndTime
  FROM OrderItems_OrderItemStates x JOIN OrderItemStates s ON s.OrderItemStateID = x.OrderItemStateID
  WHERE x.OrderItemID = OrderItemId AND x.isDeleted = 0
    AND (NOT EXISTS (SELECT 1 FROM OrderItemStateRoles r WHERE r.OrderItemStateID = s.OrderItemStateID)
         OR EXISTS (SELECT 1 FROM OrderItemStateRoles r WHERE r.OrderItemStateID = s.OrderItemStateID AND r.RoleCode = RoleCode))
  ORDER BY x.StartTime, x.OrderItemStateID;

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'OrderItemStates' AND (LanguageCode IS NULL OR l.Code = LanguageCode);

  SELECT op.OrderItemStateID, op.OrderItemStateOptionID, op.isDeleted, op.Code AS StateOptionCode, IFNULL(t.PropertyValue, op.Code) AS StateOptionName
  FROM OrderItemStateOptions op
  LEFT JOIN Translations t ON t.ObjectType = 'OrderItemStateOptions' AND t.ObjectID = op.OrderItemStateOptionID AND t.PropertyName = 'OrderItemStateOptionName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(LanguageCode, 'en'))
  WHERE op.isDeleted = 0;
END //

CREATE PROCEDURE CreateOrderItemStates(IN isAutomatic BOOLEAN, IN StateCode VARCHAR(50), IN TranslationsTableParameter LONGTEXT,
  OUT OrderItemStateID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM OrderItemStates s WHERE s.Code = StateCode) THEN
    SET RETURN_VALUE = 2;
  ELSE
    INSERT INTO OrderItemStates (Code, isAutomatic) VALUES (StateCode, IFNULL(isAutomatic, 0));
    SET OrderItemStateID = LAST_INSERT_ID(), RETURN_VALUE = 0;
    IF TranslationsTableParameter IS NOT NULL THEN
      CALL SaveObjectTranslations('OrderItemStates', OrderItemStateID, TranslationsTableParameter, @rv);
    END IF;
  END IF;
END //

CREATE PROCEDURE exitOrderItemState(IN OrderItemID INT, IN OrderItemStateID INT, IN Properties LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems_OrderItemStates x SET x.EndTime = NOW(), x.UpdateTime = NOW(),
    x.Properties = IF(Properties IS NULL OR Properties = 'null', x.Properties, Properties)
  WHERE x.OrderItemID = OrderItemID AND x.OrderItemStateID = OrderItemStateID AND x.isDeleted = 0;
END //

CREATE PROCEDURE DeleteOrderItemState(IN OrderItemID INT, IN StateCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  DELETE x FROM OrderItems_OrderItemStates x JOIN OrderItemStates s ON s.OrderItemStateID = x.OrderItemStateID
  WHERE x.OrderItemID = OrderItemID AND s.Code = StateCode;
END //

CREATE PROCEDURE UpdateTrackingNumberandCompany(IN OrderItemID INT, IN ShippingCompany VARCHAR(100), IN TrackingNumber VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.ShippingCompany = ShippingCompany, oi.TrackingNumber = TrackingNumber WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE UpdateShipmentInvoice(IN OrderItemID INT, IN IsShipmentInvoice BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.IsShipmentInvoice = IsShipmentInvoice WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE UpdateOrderItemCustomFee(IN OrderItemID INT, IN OrderitemCustomFee DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.OrderitemCustomFee = OrderitemCustomFee WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE UpdateOrderItemShippingFee(IN OrderItemID INT, IN OrderitemShippingFee DECIMAL(18,4), OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.ShippingFee = OrderitemShippingFee WHERE oi.OrderItemID = OrderItemID;
END //

CREATE PROCEDURE UpdateOrderItemArrivalDate(IN OrderItemID INT, IN EstimatedArrivalDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  UPDATE OrderItems oi SET oi.EstimatedArrivalDate = EstimatedArrivalDate WHERE oi.OrderItemID = OrderItemID;
END //

-- Production line states

CREATE PROCEDURE GetProductionLineStates(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN UserSupplierID INT, IN UserUndersupplierID INT,
  IN includChildShopOrders BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT st.ProductionLineStateID, st.Code AS StateCode, t.PropertyValue AS StateName,
    (SELECT COUNT(*) FROM ProductionLines pl JOIN Products p ON p.ProductID = pl.ProductID
     WHERE pl.isDeleted = 0 AND GetProductionLineStateID(pl.ProductionLineID) = st.ProductionLineStateID
       AND (UserSupplierID IS NULL OR p.SupplierID = UserSupplierID)
       AND (UserUndersupplierID IS NULL OR p.UndersupplierID = UserUndersupplierID)
       AND EXISTS (SELECT 1 FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID JOIN Customers c ON c.CustomerID = o.CustomerID
         WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0 AND o.isDeleted = 0
           AND (CustomerID IS NULL OR o.CustomerID = CustomerID OR (IFNULL(includChildShopOrders, 0) = 1 AND c.ParentCustomerID = CustomerID)))) AS NumOfPLs
  FROM ProductionLineStates st
  LEFT JOIN Translations t ON t.ObjectType = 'ProductionLineStates' AND t.ObjectID = st.ProductionLineStateID AND t.PropertyName = 'ProductionLineStateName'
    AND t.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  ORDER BY st.ProductionLineStateID;
END //

CREATE PROCEDURE EnterProductionLineOrderItemState(IN ProductionLineID INT, IN OrderItemStateID INT, IN Properties LONGTEXT,
  IN OrderItemStateOptionCode VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  -- the state's option is kept in its properties as StateOptionCode
  IF OrderItemStateOptionCode IS NOT NULL THEN
    SET Properties = JSON_SET(IFNULL(Properties, '{}'), '$.StateOptionCode', OrderItemStateOptionCode);
  END IF;
  INSERT INTO OrderItems_OrderItemStates (OrderItemID, OrderItemStateID, Properties, StartTime)
  SELECT oi.OrderItemID, OrderItemStateID, Properties, NOW() FROM OrderItems oi
  WHERE oi.ProductionLineID = ProductionLineID AND oi.isDeleted = 0
  ON DUPLICATE KEY UPDATE Properties = VALUES(Properties), UpdateTime = NOW(), EndTime = NULL, isDeleted = 0;
  SELECT DISTINCT o.OrderID, o.LanguageCode, oi.SuborderID AS SubOrderID
  FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID
  WHERE oi.ProductionLineID = ProductionLineID AND oi.isDeleted = 0 AND o.isDeleted = 0
  ORDER BY o.OrderID;
END //

-- Production lines

-- the lines in the temporary table SelectedProductionLines, a page of them, with their prices
CREATE PROCEDURE SelectProductionLinesPage(IN CurrencyID INT, IN CustomerID INT, IN SortByPrice BOOLEAN, IN PageSize INT, IN PageIndex INT, IN Admin BOOLEAN,
  IN LanguageCode VARCHAR(10))
BEGIN
  DECLARE total INT;
  DECLARE skipped INT;
  SET PageSize = IFNULL(PageSize, 1000000), skipped = (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1000000);
  SELECT COUNT(*) INTO total FROM SelectedProductionLines;

  DROP TEMPORARY TABLE IF EXISTS PageProductionLines;
  CREATE TEMPORARY TABLE PageProductionLines (ProductionLineID INT PRIMARY KEY, Position INT);
  INSERT INTO PageProductionLines
  SELECT pl.ProductionLineID, ROW_NUMBER() OVER (ORDER BY
      CASE WHEN IFNULL(SortByPrice, 0) = 1 THEN (SELECT MIN(plp.Price) FROM ProductionLinePrices plp WHERE plp.ProductionLineID = pl.ProductionLineID) END,
      pl.DeliveryDate, pl.ProductionLineID)
  FROM SelectedProductionLines s JOIN ProductionLines pl ON pl.ProductionLineID = s.ProductionLineID
  ORDER BY 2
  LIMIT skipped, PageSize;

  SELECT pl.ProductionLineID, pl.ProductID, pl.ProductionDate, pl.DeliveryDate,
    IFNULL(CurrencyID, IFNULL(sp.CurrencyID, (SELECT c.CurrencyID FROM Currencies c WHERE c.IsDefault = 1 LIMIT 1))) AS CurrencyID,
    IFNULL(sp.CurrencyID, (SELECT c.CurrencyID FROM Currencies c WHERE c.IsDefault = 1 LIMIT 1)) AS PrintPricesCurrencyID,
    cu.Code AS CurrencyCode, cu.Symbol AS CurrencySymbol, p.PiecesPerUnit, p.UnitWeight, p.UnitsPerCarton,
    CAST(IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0), 0) AS SIGNED) AS Quantity,
    CAST(IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0), 0) AS SIGNED) AS QuantityForFixedLogoProducts,
    CAST(IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0), 0) AS SIGNED) AS QuantityForFixedLogoProducts2,
    pl.ProductionLineCreationDate, pl.DiscountPercentage, CAST(p.isLogoDisabled AS SIGNED) AS isLogoDisabled,
    (SELECT v.Percentage FROM VATRates v JOIN Customers c ON c.Country = v.CountryAlpha2Code
     WHERE c.CustomerID = CustomerID AND NOW() >= v.ValidFrom AND NOW() < v.ValidTo LIMIT 1) AS VATPercentage,
    pl.LastUpdateDate, pl.LastUpdatedByUserID, u.Username AS LastUpdatedByUserName, pl.isLocked, pl.isDeleted,
    pl.InternalNote, pl.ProductionStartedNote, pl.ProductionCompletedNote, IFNULL(p.MinimumOrder, 0) AS MinimumOrder,
    total AS TotalItemsCount
  FROM PageProductionLines pg
  JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  LEFT JOIN Currencies cu ON cu.CurrencyID = IFNULL(CurrencyID, IFNULL(sp.CurrencyID, (SELECT c.CurrencyID FROM Currencies c WHERE c.IsDefault = 1 LIMIT 1)))
  LEFT JOIN Users u ON u.UserID = pl.LastUpdatedByUserID
  ORDER BY pg.Position;

  SELECT plp.ProductionLineID, plp.ProductionLinePriceID, plp.MinimumQuantity, plp.MaximumQuantity, plp.Price, plp.isFixedPrice, plp.ProductPricePosition
  FROM PageProductionLines pg JOIN ProductionLinePrices plp ON plp.ProductionLineID = pg.ProductionLineID
  ORDER BY plp.ProductionLineID, plp.MinimumQuantity;

  -- print prices of the lines' prices, and the logos the web shop fixes on the lines' products
  SELECT plp.ProductionLineID, pp.ProductionLinePriceID, pp.ProductionLinePrintPriceID, pp.LogoTypeID, pp.NumberOfColors, pp.LogoPositionID,
    pp.LogoMaxAreaID, pp.isFixedLogo, pp.Price, pp.ScreenChargesCost, pp.SetupCost, pp.HandlingCost, pp.HandlingCostTypeID, h.Code AS HandlingCostTypeCode,
    pp.ToolCost, ProductText(pp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeName', NULL) AS LogoTypeName, ma.Description AS LogoMaxAreaDescription
  FROM PageProductionLines pg JOIN ProductionLinePrices plp ON plp.ProductionLineID = pg.ProductionLineID
  JOIN ProductionLinePrintPrices pp ON pp.ProductionLinePriceID = plp.ProductionLinePriceID
  LEFT JOIN HandlingCostTypes h ON h.HandlingCostTypeID = pp.HandlingCostTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = pp.LogoMaxAreaID;
  SELECT pg.ProductionLineID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM PageProductionLines pg JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
  JOIN CustomerProductFixedLogos f ON f.ProductID = pl.ProductID AND f.CustomerID = CustomerID;

  IF IFNULL(Admin, 0) = 0 THEN
    -- additional costs of the lines' products, their prices for each of the line's quantities, their options and option prices
    SELECT pg.ProductionLineID, ac.ProductAdditionalCostID, ac.CurrencyID,
      ProductText(ac.ProductAdditionalCostID, 'ProductAdditionalCosts', LanguageCode, 'AdditionalCostName', CustomerID) AS ProductAdditionalCostName,
      ac.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
      ProductText(ac.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS ProductAdditionalCostTypeName,
      ac.isOptional
    FROM PageProductionLines pg JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
    JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = pl.ProductID
    LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = ac.ProductAdditionalCostTypeID;
    SELECT pg.ProductionLineID, ac.ProductAdditionalCostID, plp.MinimumQuantity, plp.MaximumQuantity, ac.Price AS CostPriceWithFees
    FROM PageProductionLines pg JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
    JOIN Products_ProductAdditionalCosts ac ON ac.ProductID = pl.ProductID
    JOIN ProductionLinePrices plp ON plp.ProductionLineID = pl.ProductionLineID
    ORDER BY plp.MinimumQuantity;
    SELECT pg.ProductionLineID, o.ProductAdditionalCostID, aco.ProductAdditionalCostOptionID,
      ProductText(aco.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', LanguageCode, 'AdditionalCostOptionName', CustomerID) AS ProductAdditionalCostOptionName
    FROM PageProductionLines pg JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
    JOIN Products_ProductAdditionalCostOptions aco ON aco.ProductID = pl.ProductID
    JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID;
    SELECT pg.ProductionLineID, o.ProductAdditionalCostID, aco.ProductAdditionalCostOptionID, plp.MinimumQuantity, plp.MaximumQuantity,
      aco.Price AS CostOptionPriceWithFees
    FROM PageProductionLines pg JOIN ProductionLines pl ON pl.ProductionLineID = pg.ProductionLineID
    JOIN Products_ProductAdditionalCostOptions aco ON aco.ProductID = pl.ProductID
    JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
    JOIN ProductionLinePrices plp ON plp.ProductionLineID = pl.ProductionLineID
    ORDER BY plp.MinimumQuantity;
  END IF;

  DROP TEMPORARY TABLE PageProductionLines;
END //

CREATE PROCEDURE SelectProductionLines(IN ProductID INT, IN ProductionLineID INT, IN DeletedProducts BOOLEAN, IN DeletedProductionLines BOOLEAN,
  IN Inactive BOOLEAN, IN ProductionLineIDs LONGTEXT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS SelectedProductionLines;
  CREATE TEMPORARY TABLE SelectedProductionLines (ProductionLineID INT PRIMARY KEY);
  INSERT INTO SelectedProductionLines
  SELECT pl.ProductionLineID FROM ProductionLines pl JOIN Products p ON p.ProductID = pl.ProductID
  WHERE (ProductID IS NULL OR pl.ProductID = ProductID)
    AND (ProductionLineID IS NULL OR pl.ProductionLineID = ProductionLineID)
    AND (ProductionLineIDs IS NULL OR pl.ProductionLineID IN
      (SELECT j.ProductionLineID FROM JSON_TABLE(ProductionLineIDs, '$[*]' COLUMNS(ProductionLineID INT PATH '$.ProductionLineID')) j))
    AND (IFNULL(DeletedProducts, 0) = 1 OR p.isDeleted = 0)
    AND (IFNULL(DeletedProductionLines, 0) = 1 OR pl.isDeleted = 0)
    AND (IFNULL(Inactive, 0) = 1 OR (pl.ProductionDate > NOW() AND pl.isProductionStarted = 0));
END //

CREATE PROCEDURE GetProductionLines(IN LanguageCode VARCHAR(10), IN ProductID INT, IN ProductionLineID INT, IN CurrencyID INT, IN CustomerID INT,
  IN DeletedProducts BOOLEAN, IN DeletedProductionLines BOOLEAN, IN Inactive BOOLEAN, IN SortByPrice BOOLEAN, IN UserID INT,
  IN ProductionLineIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectProductionLines(ProductID, ProductionLineID, DeletedProducts, DeletedProductionLines, Inactive, ProductionLineIDs);
  -- a user of a web shop with product roles sees only the lines of the products of his roles
  DELETE s FROM SelectedProductionLines s JOIN ProductionLines pl ON pl.ProductionLineID = s.ProductionLineID
  JOIN Users u ON u.UserID = UserID JOIN Customers c ON c.CustomerID = u.CustomerID
  WHERE c.EnableProductRoles = 1 AND NOT EXISTS (SELECT 1 FROM Products_ProductRoles pr JOIN Users_ProductRoles ur ON ur.ProductRoleID = pr.ProductRoleID
                                                 WHERE pr.ProductID = pl.ProductID AND ur.UserID = UserID);
  CALL SelectProductionLinesPage(CurrencyID, CustomerID, SortByPrice, NULL, NULL, FALSE, LanguageCode);
  DROP TEMPORARY TABLE SelectedProductionLines;
END //

CREATE PROCEDURE GetAdminProductionLines(IN PageSize INT, IN PageIndex INT, IN ProductID INT, IN CurrencyID INT, IN CustomerID INT,
  IN DeletedProducts BOOLEAN, IN DeletedProductionLines BOOLEAN, IN Inactive BOOLEAN, IN SortByPrice BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectProductionLines(ProductID, NULL, DeletedProducts, DeletedProductionLines, Inactive, NULL);
  CALL SelectProductionLinesPage(CurrencyID, CustomerID, SortByPrice, PageSize, PageIndex, TRUE, NULL);
  DROP TEMPORARY TABLE SelectedProductionLines;
END //

-- order budgets hang on the orders of the line: the orders with a budget are handed back for their budgets to be fixed
CREATE PROCEDURE UpdateProductionLine(IN ProductionLineID INT, IN DeliveryDate DATETIME, IN DiscountPercentage DOUBLE, IN LastUpdatedByUserID INT,
  IN DeliveryNotificationMessage LONGTEXT, IN DonotAllowJoinOrders BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE ID INT DEFAULT ProductionLineID;
  DECLARE oldDate DATETIME;
  DECLARE oldDiscount DOUBLE;
  DECLARE product INT;
  DECLARE other INT;
  SELECT pl.DeliveryDate, pl.DiscountPercentage, pl.ProductID INTO oldDate, oldDiscount, product
  FROM ProductionLines pl WHERE pl.ProductionLineID = ID AND pl.isDeleted = 0;
  IF product IS NULL THEN
    SET RETURN_VALUE = -1;
  ELSEIF DeliveryDate <=> oldDate AND DiscountPercentage <=> oldDiscount THEN
    SET RETURN_VALUE = 0;
  ELSE
    SET other = (SELECT pl.ProductionLineID FROM ProductionLines pl WHERE pl.ProductID = product AND pl.ProductionLineID <> ID
      AND pl.isDeleted = 0 AND pl.DeliveryDate = DeliveryDate LIMIT 1);
    UPDATE ProductionLines pl SET
      pl.ProductionDate = IF(DeliveryDate IS NULL, pl.ProductionDate, DATE_ADD(pl.ProductionDate, INTERVAL DATEDIFF(DeliveryDate, pl.DeliveryDate) DAY)),
      pl.DeliveryDate = IFNULL(DeliveryDate, pl.DeliveryDate), pl.DiscountPercentage = DiscountPercentage,
      pl.DeliveryNotificationMessage = IFNULL(DeliveryNotificationMessage, pl.DeliveryNotificationMessage),
      pl.DonotAllowJoinOrders = IFNULL(DonotAllowJoinOrders, pl.DonotAllowJoinOrders),
      pl.LastUpdateDate = NOW(), pl.LastUpdatedByUserID = LastUpdatedByUserID
    WHERE pl.ProductionLineID = ID;
    SET RETURN_VALUE = 1;
    IF other IS NOT NULL THEN
      UPDATE OrderItems oi SET oi.ProductionLineID = ID WHERE oi.ProductionLineID = other;
      UPDATE ProductionLines pl SET pl.isDeleted = 1 WHERE pl.ProductionLineID = other;
      SET RETURN_VALUE = 2;
    END IF;
  END IF;
  SELECT DISTINCT o.OrderID FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID
  WHERE oi.ProductionLineID = ID AND oi.isDeleted = 0 AND o.UserBudgetID IS NOT NULL AND RETURN_VALUE > 0;
END //

CREATE PROCEDURE UpdateJoinOrdersStatus(IN ProductionLineID INT, IN DeliveryNotificationMessage LONGTEXT, IN DonotAllowJoinOrders BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.DeliveryNotificationMessage = DeliveryNotificationMessage, pl.DonotAllowJoinOrders = DonotAllowJoinOrders
  WHERE pl.ProductionLineID = ProductionLineID
    AND NOT (pl.DeliveryNotificationMessage <=> DeliveryNotificationMessage AND pl.DonotAllowJoinOrders <=> DonotAllowJoinOrders);
  SET RETURN_VALUE = ROW_COUNT();
END //

-- 1 when another line of the product has that delivery date and the line would be merged with it: the order items of both lines
-- with their price now and once the quantities of both lines are joined, and the product
CREATE PROCEDURE CheckProductionLineMerge(IN ProductionLineID INT, IN DeliveryDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  DECLARE other INT;
  DECLARE joined INT;
  SET other = (SELECT o.ProductionLineID FROM ProductionLines pl JOIN ProductionLines o ON o.ProductID = pl.ProductID
    WHERE pl.ProductionLineID = ProductionLineID AND o.ProductionLineID <> pl.ProductionLineID AND o.isDeleted = 0 AND o.DeliveryDate = DeliveryDate LIMIT 1);
  SET RETURN_VALUE = IF(other IS NULL, 0, 1);
  SET joined = (SELECT IFNULL(SUM(oi.Quantity), 0) FROM OrderItems oi WHERE oi.ProductionLineID IN (ProductionLineID, other) AND oi.isDeleted = 0);
  SELECT oi.OrderItemID, o.OrderID, o.OrderIdManual, o.OrderCreationDate, o.CustomerID, c.Name AS CustomerName, c.ContactEmail AS CustomerEmail,
    o.UserID, u.Name AS UserName, u.Email AS UserEmail, o.LanguageCode, o.LanguageCode AS UserLanguage, cu.Code AS Currency,
    oi.ProductID, pn.PropertyValue AS ProductName, oi.Quantity, oi.Quantity AS LastQuantity, joined AS TotalOrderedQuantity,
    ProductionLineUnitPrice(oi.ProductionLineID,
      (SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0)) AS OldPrice,
    ProductionLineUnitPrice(ProductionLineID, joined) AS NewPrice
  FROM OrderItems oi
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Currencies cu ON cu.CurrencyID = o.CurrencyID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(o.LanguageCode, 'en'))
  WHERE oi.ProductionLineID IN (ProductionLineID, other) AND oi.isDeleted = 0 AND other IS NOT NULL;
  SELECT p.ProductID, sp.Name, pl.ProductionDate, pl.DeliveryDate, o.CustomerID, p.SupplierID, p.ProductIdManual, p.ImageName AS ProductImageName
  FROM ProductionLines pl
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  JOIN (SELECT DISTINCT x.CustomerID FROM OrderItems oi JOIN Orders x ON x.OrderID = oi.OrderID
        WHERE oi.ProductionLineID IN (ProductionLineID, other) AND oi.isDeleted = 0) o
  WHERE pl.ProductionLineID = ProductionLineID AND other IS NOT NULL;
END //

-- the price of a piece on a line when that many pieces are ordered on it
CREATE FUNCTION ProductionLineUnitPrice(PLID INT, Qty INT) RETURNS DECIMAL(18,4) READS SQL DATA
BEGIN
  RETURN (SELECT plp.Price FROM ProductionLinePrices plp WHERE plp.ProductionLineID = PLID AND plp.MinimumQuantity <= IFNULL(Qty, 0)
    ORDER BY plp.MinimumQuantity DESC LIMIT 1);
END //

CREATE PROCEDURE GetOrderItemsProductPrices(IN OrderItemIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT oi.OrderItemID, ProductionLineUnitPrice(oi.ProductionLineID,
      (SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0)) AS Price
  FROM OrderItems oi
  WHERE oi.OrderItemID IN (SELECT j.OrderItemID FROM JSON_TABLE(OrderItemIDs, '$[*]' COLUMNS(OrderItemID INT PATH '$.OrderItemID')) j);
END //

-- the orders on a line with what the delivery date mails need
CREATE PROCEDURE SelectProductionLineOrders(IN PLID INT)
BEGIN
  SELECT o.OrderID AS Orderid, o.OrderIdManual, u.Username AS UserName, u.Username AS BuyerName, u.Email AS UserEmail, o.PaymentTypeID, o.LanguageCode,
    c.DomainName, c.ContactEmail AS CustomerEmail, c.ContactNumber AS CustomerContactNumber, c.ImageName AS CustomerImageName, p.ProductID, p.ProductIdManual,
    p.SupplierID, pl.DeliveryDate, (SELECT t.Main FROM CustomerThemes t WHERE t.CustomerID = o.CustomerID ORDER BY t.ThemeID LIMIT 1) AS CustomerTheme,
    pn.PropertyValue AS ProductName, p.ImageName AS ProductImageName, pd.PropertyValue AS ProductDescription,
    o.CustomerID, c.Website AS CustomerWebsite, c.SalesEmail AS CustomerSalesEmail, c.SupportEmail AS CustomerSupportEmail, pl.DeliveryNotificationMessage,
    pl.DonotAllowJoinOrders, IsProductionLineUpdated(pl.ProductionLineID) AS ChangeDeliveryDateText, u.EmailForInvoices, pl.ProductionLineCreationDate,
    o.InvoiceRecipientEmail, o.DeliveryEmail
  FROM ProductionLines pl
  JOIN OrderItems oi ON oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0
  JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(o.LanguageCode, 'en'))
  LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = p.ProductID AND pd.PropertyName = 'ProductDescription'
    AND pd.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = IFNULL(o.LanguageCode, 'en'))
  WHERE pl.ProductionLineID = PLID
  ORDER BY o.OrderID;
END //

CREATE PROCEDURE GetUpdatedByProductionLine(IN ProductionLineID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
             WHERE oi.ProductionLineID = ProductionLineID AND oi.isDeleted = 0) THEN
    CALL SelectProductionLineOrders(ProductionLineID);
  ELSE
    -- a line without orders: the line, its product and the product's shop, whose delivery date the update reads before it changes
    SELECT 0 AS Orderid, '' AS OrderIdManual, '' AS UserName, '' AS BuyerName, '' AS UserEmail, 0 AS PaymentTypeID, -- fixed value: no order, no buyer
      IFNULL(l.Code, 'en') AS LanguageCode, c.DomainName, c.ContactEmail AS CustomerEmail, c.ContactNumber AS CustomerContactNumber,
      c.ImageName AS CustomerImageName, p.ProductID, p.ProductIdManual, p.SupplierID, pl.DeliveryDate,
      (SELECT t.Main FROM CustomerThemes t WHERE t.CustomerID = p.CustomerID ORDER BY t.ThemeID LIMIT 1) AS CustomerTheme,
      pn.PropertyValue AS ProductName, p.ImageName AS ProductImageName, pd.PropertyValue AS ProductDescription,
      IFNULL(p.CustomerID, 0) AS CustomerID, c.Website AS CustomerWebsite, c.SalesEmail AS CustomerSalesEmail, c.SupportEmail AS CustomerSupportEmail,
      pl.DeliveryNotificationMessage, pl.DonotAllowJoinOrders, IsProductionLineUpdated(pl.ProductionLineID) AS ChangeDeliveryDateText,
      '' AS EmailForInvoices, pl.ProductionLineCreationDate, '' AS InvoiceRecipientEmail, '' AS DeliveryEmail -- fixed value: no order, no buyer
    FROM ProductionLines pl
    JOIN Products p ON p.ProductID = pl.ProductID
    LEFT JOIN Customers c ON c.CustomerID = p.CustomerID
    LEFT JOIN Languages l ON l.LanguageID = c.DefaultLanguageID
    LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName'
      AND pn.LanguageID = (SELECT x.LanguageID FROM Languages x WHERE x.Code = IFNULL(l.Code, 'en'))
    LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = p.ProductID AND pd.PropertyName = 'ProductDescription'
      AND pd.LanguageID = (SELECT x.LanguageID FROM Languages x WHERE x.Code = IFNULL(l.Code, 'en'))
    WHERE pl.ProductionLineID = ProductionLineID;
  END IF;
END //

CREATE PROCEDURE GetUpdatedDeliveryDateProductionLine(IN ProductionLineID INT, IN DeliveryDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectProductionLineOrders(IFNULL((SELECT o.ProductionLineID FROM ProductionLines pl JOIN ProductionLines o ON o.ProductID = pl.ProductID
    WHERE pl.ProductionLineID = ProductionLineID AND o.isDeleted = 0 AND o.DeliveryDate = DeliveryDate LIMIT 1), ProductionLineID));
END //

CREATE PROCEDURE UpdateProductionLineSetIsProductionStarted(IN ProductionLineID INT, IN IsProductionStarted BOOLEAN, IN ProductionStartDate DATETIME,
  IN Note LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.isProductionStarted = IsProductionStarted, pl.ProductionStartedDate = ProductionStartDate, pl.ProductionStartedNote = Note
  WHERE pl.ProductionLineID = ProductionLineID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateProductionLineSetIsProductionCompleted(IN ProductionLineID INT, IN IsProductionCompleted BOOLEAN, IN ProductionCompleteDate DATETIME,
  IN Note LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.isProductionCompleted = IsProductionCompleted, pl.ProductionCompletedDate = ProductionCompleteDate,
    pl.ProductionCompletedNote = Note
  WHERE pl.ProductionLineID = ProductionLineID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateProductionLineInternalNote(IN ProductionLineID INT, IN InternalNote LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.InternalNote = InternalNote WHERE pl.ProductionLineID = ProductionLineID;
  SET RETURN_VALUE = IF(EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductionLineID = ProductionLineID), 1, 0);
END //

-- a line that order items are placed on is not deleted
CREATE PROCEDURE DeleteProductionLine(IN ProductionLineID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.isDeleted = 1
  WHERE pl.ProductionLineID = ProductionLineID AND pl.isDeleted = 0
    AND NOT EXISTS (SELECT 1 FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0);
  SET RETURN_VALUE = ROW_COUNT();
END //

-- the missing date comes from the product's delivery time (its longest, in weeks)
CREATE PROCEDURE CreateLockedProductionLine(IN ProductID INT, IN ProductionDate DATETIME, IN DeliveryDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  DECLARE weeks INT;
  DECLARE internalStock BOOLEAN;
  SELECT IFNULL(p.DeliveryWeeksTo, 0), p.isInternalStockProduct INTO weeks, internalStock FROM Products p WHERE p.ProductID = ProductID;
  SET ProductionDate = IFNULL(ProductionDate, DATE_SUB(DeliveryDate, INTERVAL weeks WEEK)),
      DeliveryDate = IFNULL(DeliveryDate, DATE_ADD(ProductionDate, INTERVAL weeks WEEK));
  IF internalStock THEN
    SET RETURN_VALUE = -2;
  ELSEIF ProductionDate <= CURDATE() THEN
    SET RETURN_VALUE = -1;
  ELSEIF EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductID = ProductID AND pl.isDeleted = 0 AND pl.DeliveryDate = DeliveryDate) THEN
    SET RETURN_VALUE = 0;
  ELSE
    INSERT INTO ProductionLines (ProductID, ProductionDate, DeliveryDate, isLocked) VALUES (ProductID, ProductionDate, DeliveryDate, 1);
    SET RETURN_VALUE = 1;
  END IF;
END //

CREATE PROCEDURE DeleteLockedProductionLines(IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE ProductionLines pl SET pl.isDeleted = 1
  WHERE pl.ProductID = ProductID AND pl.isLocked = 1 AND pl.isDeleted = 0
    AND NOT EXISTS (SELECT 1 FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0);
  SET RETURN_VALUE = ROW_COUNT();
END //

-- Production lines overview, details and widget

-- the lines that the orders of a web shop (and, when asked, of its child shops) are placed on, with the shop's quantity on each
CREATE PROCEDURE SelectShopProductionLines(IN CustomerID INT, IN IncludChildShopOrders BOOLEAN, IN OnlyInternalOrders BOOLEAN)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS ShopProductionLines;
  CREATE TEMPORARY TABLE ShopProductionLines (ProductionLineID INT PRIMARY KEY, Quantity INT, NumberOfOrders INT);
  INSERT INTO ShopProductionLines
  SELECT oi.ProductionLineID, CAST(SUM(oi.Quantity) AS SIGNED), COUNT(DISTINCT o.OrderID)
  FROM OrderItems oi
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID AND pl.isDeleted = 0
  WHERE oi.isDeleted = 0 AND o.isDeleted = 0
    AND (CustomerID IS NULL OR o.CustomerID = CustomerID OR (IFNULL(IncludChildShopOrders, 0) = 1 AND c.ParentCustomerID = CustomerID))
    AND (IFNULL(OnlyInternalOrders, 0) = 0 OR o.isInternalOrder = 1)
  GROUP BY oi.ProductionLineID;
END //

CREATE PROCEDURE SelectProductionLinesOverview(IN Finished BOOLEAN, IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN ProductionLineID INT,
  IN SupplierID INT, IN ProductIdManual VARCHAR(50), IN CustomerID INT, IN ProductionLineStateCode VARCHAR(50), IN OrderItemStateID INT,
  IN OrderItemStateOptionID INT, IN ProductName VARCHAR(255), IN SortBy INT, IN OnlyInternalOrders BOOLEAN, IN UserSupplierID INT,
  IN UserUndersupplierID INT, IN IncludChildShopOrders BOOLEAN, IN LoggedInCustomerID INT)
BEGIN
  DECLARE total INT;
  DECLARE skipped INT;
  SET PageSize = IFNULL(PageSize, 1000000), skipped = (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1000000);
  CALL SelectShopProductionLines(CustomerID, IncludChildShopOrders, OnlyInternalOrders);

  DROP TEMPORARY TABLE IF EXISTS OverviewProducts;
  CREATE TEMPORARY TABLE OverviewProducts AS
  SELECT p.ProductID, pn.PropertyValue AS ProductName, p.ProductIdManual, p.SupplierID, sp.Name AS SupplierName, p.ImageName,
    IFNULL(p.DeliveryWeeksFrom, 0) AS DeliveryWeeksFrom, IFNULL(p.DeliveryWeeksTo, 0) AS DeliveryWeeksTo,
    IFNULL(p.MinimumOrder, 0) AS MinimumOrder, IFNULL(p.MinimumProductionOrder, 0) AS MinimumProductionOrder,
    COUNT(*) AS NumberOfProductionLines, SUM(s.Quantity) AS TotalOrderedQuantity,
    MIN(pl.ProductionDate) AS NearestProductionDate, MAX(pl.ProductionDate) AS LastProductionDate,
    MIN(pl.DeliveryDate) AS NearestDeliveryDate, MAX(pl.DeliveryDate) AS LastDeliveryDate, p.isDeleted
  FROM ShopProductionLines s
  JOIN ProductionLines pl ON pl.ProductionLineID = s.ProductionLineID
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  LEFT JOIN ProductionLineStates st ON st.ProductionLineStateID = GetProductionLineStateID(pl.ProductionLineID)
  LEFT JOIN OrderItemStateOptions op ON op.OrderItemStateOptionID = OrderItemStateOptionID
  WHERE pl.isProductionCompleted = IFNULL(Finished, 0)
    AND (ProductionLineID IS NULL OR pl.ProductionLineID = ProductionLineID)
    AND (SupplierID IS NULL OR p.SupplierID = SupplierID)
    AND (UserSupplierID IS NULL OR p.SupplierID = UserSupplierID)
    AND (UserUndersupplierID IS NULL OR p.UndersupplierID = UserUndersupplierID)
    AND (LoggedInCustomerID IS NULL OR EXISTS (SELECT 1 FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID JOIN Customers c ON c.CustomerID = o.CustomerID
      WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0 AND o.isDeleted = 0
        AND (o.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID)))
    AND (ProductIdManual IS NULL OR p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%'))
    AND (ProductName IS NULL OR pn.PropertyValue LIKE CONCAT('%', ProductName, '%'))
    AND (ProductionLineStateCode IS NULL OR st.Code = ProductionLineStateCode)
    AND (OrderItemStateID IS NULL OR EXISTS (SELECT 1 FROM OrderItems oi JOIN OrderItems_OrderItemStates x ON x.OrderItemID = oi.OrderItemID
      WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0 AND x.isDeleted = 0 AND x.OrderItemStateID = OrderItemStateID))
    AND (OrderItemStateOptionID IS NULL OR EXISTS (SELECT 1 FROM OrderItems oi JOIN OrderItems_OrderItemStates x ON x.OrderItemID = oi.OrderItemID
      WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0 AND x.isDeleted = 0 AND x.OrderItemStateID = op.OrderItemStateID
        AND JSON_VALUE(x.Properties, '$.StateOptionCode') = op.Code))
  GROUP BY p.ProductID;
  SELECT COUNT(*) INTO total FROM OverviewProducts;

  SELECT o.ProductID, o.ProductName, o.ProductIdManual, o.SupplierID, o.SupplierName, o.ImageName, o.DeliveryWeeksFrom, o.DeliveryWeeksTo,
    o.MinimumOrder, o.MinimumProductionOrder, CAST(o.NumberOfProductionLines AS SIGNED) AS NumberOfProductionLines,
    CAST(o.TotalOrderedQuantity AS SIGNED) AS TotalOrderedQuantity, o.NearestProductionDate, o.LastProductionDate,
    o.NearestDeliveryDate, o.LastDeliveryDate, o.isDeleted, total AS TotalItemsCount
  FROM OverviewProducts o
  ORDER BY CASE WHEN SortBy = 1 THEN o.ProductName END, o.NearestDeliveryDate, o.ProductID
  LIMIT skipped, PageSize;

  DROP TEMPORARY TABLE OverviewProducts;
  DROP TEMPORARY TABLE ShopProductionLines;
END //

CREATE PROCEDURE GetProductionLinesOverview(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN ProductionLineID INT,
  IN SupplierID INT, IN ProductIdManual VARCHAR(50), IN CustomerID INT, IN ProductionLineStateCode VARCHAR(50), IN OrderItemStateID INT,
  IN OrderItemStateOptionID INT, IN ProductName VARCHAR(255), IN SortBy INT, IN OnlyInternalOrders BOOLEAN, IN UserSupplierID INT,
  IN UserUndersupplierID INT, IN IncludChildShopOrders BOOLEAN, IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectProductionLinesOverview(FALSE, PageSize, PageIndex, LanguageCode, ProductionLineID, SupplierID, ProductIdManual, CustomerID,
    ProductionLineStateCode, OrderItemStateID, OrderItemStateOptionID, ProductName, SortBy, OnlyInternalOrders, UserSupplierID,
    UserUndersupplierID, IncludChildShopOrders, LoggedInCustomerID);
END //

CREATE PROCEDURE GetFinishedProductionLinesOverview(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN ProductionLineID INT,
  IN SupplierID INT, IN ProductIdManual VARCHAR(50), IN CustomerID INT, IN ProductionLineStateCode VARCHAR(50), IN OrderItemStateID INT,
  IN OrderItemStateOptionID INT, IN ProductName VARCHAR(255), IN SortBy INT, IN OnlyInternalOrders BOOLEAN, IN UserSupplierID INT,
  IN UserUndersupplierID INT, IN IncludChildShopOrders BOOLEAN, IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectProductionLinesOverview(TRUE, PageSize, PageIndex, LanguageCode, ProductionLineID, SupplierID, ProductIdManual, CustomerID,
    ProductionLineStateCode, OrderItemStateID, OrderItemStateOptionID, ProductName, SortBy, OnlyInternalOrders, UserSupplierID,
    UserUndersupplierID, IncludChildShopOrders, LoggedInCustomerID);
END //

CREATE PROCEDURE GetProductionLinesDetails(IN LanguageCode VARCHAR(10), IN ProductID INT, IN CustomerID INT, IN FinishedPLs BOOLEAN,
  IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  CALL SelectShopProductionLines(CustomerID, FALSE, FALSE);
  DELETE s FROM ShopProductionLines s JOIN ProductionLines pl ON pl.ProductionLineID = s.ProductionLineID
  WHERE pl.ProductID <> ProductID OR pl.isProductionCompleted <> IFNULL(FinishedPLs, 0);

  DROP TEMPORARY TABLE IF EXISTS ItemStates;
  CREATE TEMPORARY TABLE ItemStates AS
  SELECT oi.OrderItemID, oi.ProductionLineID, s.Code AS StateCode, JSON_VALUE(x.Properties, '$.StateOptionCode') AS StateOptionCode,
    IFNULL(x.UpdateTime, x.StartTime) AS StateDate
  FROM ShopProductionLines sp
  JOIN OrderItems oi ON oi.ProductionLineID = sp.ProductionLineID AND oi.isDeleted = 0
  JOIN OrderItems_OrderItemStates x ON x.OrderItemID = oi.OrderItemID AND x.isDeleted = 0
  JOIN OrderItemStates s ON s.OrderItemStateID = x.OrderItemStateID;

  SELECT p.ProductID, pn.PropertyValue AS ProductName, p.ProductIdManual, p.SupplierID, su.Name AS SupplierName, p.ImageName,
    IFNULL(p.DeliveryWeeksFrom, 0) AS DeliveryWeeksFrom, IFNULL(p.DeliveryWeeksTo, 0) AS DeliveryWeeksTo,
    IFNULL(p.MinimumOrder, 0) AS MinimumOrder, IFNULL(p.MinimumProductionOrder, 0) AS MinimumProductionOrder,
    pl.ProductionLineID, pl.ProductionDate, pl.DeliveryDate, pl.ProductionLineCreationDate, sp.Quantity AS OrderedQuantity,
    CAST((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0) AS SIGNED) AS TotalOrderedQuantity,
    pl.isProductionStarted, pl.ProductionStartedDate, pl.isProductionCompleted, pl.ProductionCompletedDate,
    CAST((SELECT COUNT(*) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0) AS SIGNED) AS TotalNumberOfOrderItems,
    CAST((SELECT COUNT(*) FROM OrderItems oi JOIN Orders o ON o.OrderID = oi.OrderID WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0
      AND (o.isPaymentReceived = 1 OR EXISTS (SELECT 1 FROM ItemStates i WHERE i.OrderItemID = oi.OrderItemID AND i.StateCode = 'USER_PAID' AND i.StateOptionCode = 'PAID')))
      AS SIGNED) AS NumberOfPaidOrderItems,
    (SELECT MAX(i.StateDate) FROM ItemStates i WHERE i.ProductionLineID = pl.ProductionLineID AND i.StateCode = 'USER_PAID' AND i.StateOptionCode = 'PAID') AS LastOrderItemPaidDate,
    CAST((SELECT COUNT(DISTINCT i.OrderItemID) FROM ItemStates i WHERE i.ProductionLineID = pl.ProductionLineID AND i.StateCode = 'DISPATCHED'
      AND i.StateOptionCode = 'DISPATCHED') AS SIGNED) AS NumberOfDispatchedOrderItems,
    (SELECT MAX(i.StateDate) FROM ItemStates i WHERE i.ProductionLineID = pl.ProductionLineID AND i.StateCode = 'DISPATCHED' AND i.StateOptionCode = 'DISPATCHED') AS LastOrderItemDispatchedDate,
    pl.DiscountPercentage, pl.isLocked, pl.DeliveryNotificationMessage, pl.DonotAllowJoinOrders, pl.InternalNote,
    pl.ProductionStartedNote, pl.ProductionCompletedNote
  FROM ShopProductionLines sp
  JOIN ProductionLines pl ON pl.ProductionLineID = sp.ProductionLineID
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  ORDER BY pl.DeliveryDate;

  SELECT DISTINCT o.OrderID, o.OrderCreationDate, o.OrderIdManual, o.CustomerID, o.UserID, u.Username AS UserName, c.Name AS Webshop,
    o.InvoiceRecipient, o.DeliveryRecipient, IFNULL(o.PaymentTypeID, 0) AS PaymentTypeID, pt.Code AS PaymentTypeCode, ptt.Name AS PaymentMode,
    o.isPaymentReceived, o.isInternalOrder, o.UserCompanyName AS CompanyName, o.InvoiceCountry, dc.Name AS DeliveryCountryName
  FROM ShopProductionLines sp
  JOIN OrderItems oi ON oi.ProductionLineID = sp.ProductionLineID AND oi.isDeleted = 0
  JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
  LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Countries dc ON dc.Alpha2Code = o.DeliveryCountry
  LEFT JOIN PaymentTypes pt ON pt.PaymentTypeID = o.PaymentTypeID
  LEFT JOIN PaymentTypeTranslations ptt ON ptt.PaymentTypeID = o.PaymentTypeID
    AND ptt.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  WHERE (CustomerID IS NULL OR o.CustomerID = CustomerID)
    AND (LoggedInCustomerID IS NULL OR o.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID);

  SELECT oi.OrderItemID, oi.OrderID, oi.ProductionLineID, oi.Quantity, pl.DeliveryDate, oi.OrderItemCreationDate, oi.ProductColorID, oi.ProductSizeID,
    cn.PropertyValue AS ColorName, ProductText(oi.ProductSizeID, 'ProductSizes', LanguageCode, 'ProductSizeName', NULL) AS SizeName, pc.ColorCode
  FROM ShopProductionLines sp
  JOIN ProductionLines pl ON pl.ProductionLineID = sp.ProductionLineID
  JOIN OrderItems oi ON oi.ProductionLineID = sp.ProductionLineID AND oi.isDeleted = 0
  JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN ProductColors pc ON pc.ProductColorID = oi.ProductColorID
  LEFT JOIN Translations cn ON cn.ObjectType = 'ProductColors' AND cn.ObjectID = oi.ProductColorID AND cn.PropertyName = 'ColorName'
    AND cn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  WHERE (CustomerID IS NULL OR o.CustomerID = CustomerID)
    AND (LoggedInCustomerID IS NULL OR o.CustomerID = LoggedInCustomerID OR c.ParentCustomerID = LoggedInCustomerID)
  ORDER BY oi.OrderItemCreationDate;

  SELECT pl.DeliveryDate, oi.OrderItemCreationDate, oi.Quantity
  FROM ShopProductionLines sp
  JOIN ProductionLines pl ON pl.ProductionLineID = sp.ProductionLineID
  JOIN OrderItems oi ON oi.ProductionLineID = sp.ProductionLineID AND oi.isDeleted = 0
  ORDER BY oi.OrderItemCreationDate;

  -- properties and options chosen for the order items
  SELECT oi.OrderItemID, ProductText(x.ProductPropertyID, 'ProductProperties', LanguageCode, 'PropertyName', NULL) AS PropertyName,
    ProductText(x.ProductOptionID, 'ProductOptions', LanguageCode, 'ProductOptionName', NULL) AS OptionName, x.ProductOptionID
  FROM ShopProductionLines sp JOIN OrderItems oi ON oi.ProductionLineID = sp.ProductionLineID AND oi.isDeleted = 0
  JOIN OrderItems_ProductOptions x ON x.OrderItemID = oi.OrderItemID;

  DROP TEMPORARY TABLE ItemStates;
  DROP TEMPORARY TABLE ShopProductionLines;
END //

CREATE PROCEDURE GetProductionLinesWidget(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN CustomerID INT,
  IN ProductionLineStatusID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE skipped INT;
  SET PageSize = IFNULL(PageSize, 1000000), skipped = (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1000000);
  CALL SelectShopProductionLines(CustomerID, FALSE, FALSE);
  DROP TEMPORARY TABLE IF EXISTS WidgetLines;
  CREATE TEMPORARY TABLE WidgetLines AS
  SELECT sp.ProductionLineID, sp.Quantity, sp.NumberOfOrders, GetProductionLineStateID(sp.ProductionLineID) AS StatusID FROM ShopProductionLines sp;

  SELECT p.ProductID, pn.PropertyValue AS ProductName, p.ProductIdManual, p.SupplierID, su.Name AS SupplierName, p.ImageName,
    IFNULL(p.DeliveryWeeksFrom, 0) AS DeliveryWeeksFrom, IFNULL(p.DeliveryWeeksTo, 0) AS DeliveryWeeksTo,
    IFNULL(p.MinimumOrder, 0) AS MinimumOrder, IFNULL(p.MinimumProductionOrder, 0) AS MinimumProductionOrder,
    pl.ProductionLineID, pl.ProductionDate, pl.DeliveryDate, pl.ProductionLineCreationDate, w.Quantity AS OrderedQuantity,
    CAST((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pl.ProductionLineID AND oi.isDeleted = 0) AS SIGNED) AS TotalOrderedQuantity,
    pl.isProductionStarted, pl.ProductionStartedDate, pl.isProductionCompleted, pl.ProductionCompletedDate,
    w.NumberOfOrders, st.PropertyValue AS ProductionLineStatus, w.StatusID AS ProductionLineStatusID
  FROM WidgetLines w
  JOIN ProductionLines pl ON pl.ProductionLineID = w.ProductionLineID
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = p.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  LEFT JOIN Translations st ON st.ObjectType = 'ProductionLineStates' AND st.ObjectID = w.StatusID AND st.PropertyName = 'ProductionLineStateName'
    AND st.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  WHERE ProductionLineStatusID IS NULL OR w.StatusID = ProductionLineStatusID
  ORDER BY pl.DeliveryDate, pl.ProductionLineID
  LIMIT skipped, PageSize;

  SELECT CAST(IFNULL(SUM(ProductionLineStatusID IS NULL OR w.StatusID = ProductionLineStatusID), 0) AS SIGNED) AS TotalItemsCount,
    CAST(COUNT(*) AS SIGNED) AS TotalItemsCountAllStatuses,
    CAST(IFNULL(SUM(w.StatusID = 1), 0) AS SIGNED) AS Status1Count, CAST(IFNULL(SUM(w.StatusID = 2), 0) AS SIGNED) AS Status2Count,
    CAST(IFNULL(SUM(w.StatusID = 3), 0) AS SIGNED) AS Status3Count, CAST(IFNULL(SUM(w.StatusID = 4), 0) AS SIGNED) AS Status4Count
  FROM WidgetLines w;

  DROP TEMPORARY TABLE WidgetLines;
  DROP TEMPORARY TABLE ShopProductionLines;
END //

-- Delivery notes, dispatch and shipments

-- InvoiceType may name several types, separated by |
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

CREATE PROCEDURE GetInvoiceByID(IN InvoiceID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.OrderItemID, i.InvoiceType, i.InvoiceTypeID, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails,
    i.isShipmentInvoice, i.isSentToUser, i.DispatchDate, i.CreationDate AS InvoiceCreationDate, o.OrderIdManual AS OrderNumber,
    IFNULL(c.PaymentTermsNumberOfDays, 0) AS PaymentTermsNumberOfDays, c.ChangeDeliveryDateText
  FROM Invoices i LEFT JOIN Orders o ON o.OrderID = i.OrderID LEFT JOIN Customers c ON c.CustomerID = o.CustomerID
  WHERE i.InvoiceID = InvoiceID;
END //

CREATE PROCEDURE GetInvoiceIDbysuborder(IN SubOrderID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT i.InvoiceID FROM Invoices i WHERE i.SubOrderID = SubOrderID AND i.InvoiceType = 'DELIVERY_NOTE' ORDER BY i.InvoiceID DESC LIMIT 1;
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

-- the order of a suborder, whether it has been invoiced yet, and its earlier invoices
CREATE PROCEDURE GetOrderItemsBySuborderID(IN SubOrderID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vOrderID INT;
  SELECT so.OrderID INTO vOrderID FROM Suborders so WHERE so.SuborderID = SubOrderID;
  SELECT o.OrderID, o.LanguageCode, IsFirstInvoice(o.OrderID, 'INVOICE') AS FirstInvoice
  FROM Orders o WHERE o.OrderID = vOrderID;
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails
  FROM Invoices i WHERE i.OrderID = vOrderID AND i.InvoiceType = 'INVOICE' ORDER BY i.InvoiceID;
END //

CREATE FUNCTION IsFirstInvoice(OID INT, Type VARCHAR(50)) RETURNS BOOLEAN READS SQL DATA
BEGIN
  RETURN NOT EXISTS (SELECT 1 FROM Invoices i WHERE i.OrderID = OID AND i.InvoiceType = Type);
END //

-- the order, whether it has been invoiced yet, and its earlier invoices (of the type asked for, else invoices)
CREATE PROCEDURE GetOrderDetailsforInvoice(IN OrderID INT, IN InvoiceType VARCHAR(50), OUT RETURN_VALUE INT)
BEGIN
  SELECT o.OrderID, o.LanguageCode,
    IsFirstInvoice(o.OrderID, IFNULL(InvoiceType, 'INVOICE')) AS FirstInvoice
  FROM Orders o WHERE o.OrderID = OrderID;
  SELECT i.InvoiceID, i.OrderID, i.SubOrderID, i.InvoiceType, i.InvoiceNumber, i.InvoiceData, i.CurrentINVDetails
  FROM Invoices i WHERE i.OrderID = OrderID AND i.InvoiceType = IFNULL(InvoiceType, 'INVOICE') ORDER BY i.InvoiceID;
END //

-- the DHL service of an order item's transportation, and the address it is sent from (its supplier's)
CREATE PROCEDURE GetTransportationServiceType(IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT oi.TransportationServiceType AS DHLContentType, sp.Address AS OriginAddress, sp.City AS OriginCity, sp.PostalCode AS OriginPostalCode,
    sp.Country AS OriginCountry, sp.PhoneNumber AS OriginPhoneNumber, sp.ContactName AS OriginPersonName, sp.Name AS OriginCompanyName
  FROM OrderItems oi JOIN Products p ON p.ProductID = oi.ProductID LEFT JOIN Suppliers sp ON sp.SupplierID = p.SupplierID
  WHERE oi.OrderItemID = OrderItemID AND oi.TransportationOrganisation = 'DHL';
END //

CREATE PROCEDURE InsertUPSException(IN UpsRateORShipping VARCHAR(100), IN OrderRequest LONGTEXT, IN UPSAPIRequest LONGTEXT, IN UPSAPIResponse LONGTEXT,
  IN ExceptionMessage LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO UPSExceptions (UpsRateORShipping, OrderRequest, UPSAPIRequest, UPSAPIResponse, ExceptionMessage)
  VALUES (UpsRateORShipping, OrderRequest, UPSAPIRequest, UPSAPIResponse, ExceptionMessage);
END //

CREATE PROCEDURE DHLshipmentTrackings(IN DHLshipmentTrackingTableType LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO UPSShipmentTrackings (TransactionIdentifier, OrderID, TransStatus, TransportationCharge, CurrencyIdFromUPS, UserCurrencyId,
    RatedPackageWeight, JsonShipmentsResponse, LabelImageFormat, GraphicImage, OrderNumber, SuborderNumber)
  SELECT j.TransactionIdentifier, j.OrderID, j.TransStatus, j.TransportationCharge, j.CurrencyIdFromUPS, j.UserCurrencyId,
    j.RatedPackageWeight, j.JsonShipmentsResponse, j.LabelImageFormat, j.GraphicImage, j.OrderNumber, j.SuborderNumber
  FROM JSON_TABLE(DHLshipmentTrackingTableType, '$[*]' COLUMNS(TransactionIdentifier VARCHAR(100) PATH '$.TransactionIdentifier',
    OrderID INT PATH '$.OrderID', TransStatus VARCHAR(50) PATH '$.TransStatus', TransportationCharge DECIMAL(18,4) PATH '$.TransportationCharge',
    CurrencyIdFromUPS INT PATH '$.CurrencyIdFromUPS', UserCurrencyId INT PATH '$.UserCurrencyId', RatedPackageWeight VARCHAR(50) PATH '$.RatedPackageWeight',
    JsonShipmentsResponse LONGTEXT PATH '$.JsonShipmentsResponse', LabelImageFormat VARCHAR(50) PATH '$.LabelImageFormat',
    GraphicImage VARCHAR(1000) PATH '$.GraphicImage', OrderNumber VARCHAR(50) PATH '$.OrderNumber', SuborderNumber VARCHAR(50) PATH '$.SuborderNumber')) j;
END //
