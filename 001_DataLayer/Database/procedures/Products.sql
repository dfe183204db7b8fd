-- Procedures of the product catalogue: previews, search, admin search, stock alerts, sitemap, export, customer products.
DELIMITER //

CREATE FUNCTION ProductText(ObjectID INT, ObjectType VARCHAR(50), LanguageCode VARCHAR(10), PropertyName VARCHAR(50), CustomerID INT) RETURNS LONGTEXT
READS SQL DATA
BEGIN
  RETURN COALESCE(
    (SELECT ct.PropertyValue FROM CustomerProductTranslations ct JOIN Languages l ON l.LanguageID = ct.LanguageID
     WHERE ct.CustomerID = CustomerID AND ct.ObjectID = ObjectID AND ct.ObjectType = ObjectType AND ct.PropertyName = PropertyName AND l.Code = LanguageCode
       AND ct.PropertyValue IS NOT NULL LIMIT 1),
    (SELECT t.PropertyValue FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
     WHERE t.ObjectID = ObjectID AND t.ObjectType = ObjectType AND t.PropertyName = PropertyName AND l.Code = LanguageCode LIMIT 1));
END //

-- the quantity ordered so far on a production line
CREATE FUNCTION ProductLineOrderedQuantity(pProductionLineID INT) RETURNS INT
READS SQL DATA
RETURN IFNULL((SELECT SUM(oi.Quantity) FROM OrderItems oi WHERE oi.ProductionLineID = pProductionLineID AND oi.isDeleted = 0), 0) //

-- the earliest delivery date of the product's production lines still to be produced
CREATE FUNCTION ProductNearestDeliveryDate(pProductID INT) RETURNS DATETIME
READS SQL DATA
RETURN (SELECT MIN(pl.DeliveryDate) FROM ProductionLines pl WHERE pl.ProductID = pProductID AND pl.isDeleted = 0 AND pl.ProductionDate > NOW()) //

-- the production line a product's buyers join now: the first to be produced of its lines not deleted and still to be produced
CREATE FUNCTION ProductPriorityLineID(pProductID INT) RETURNS INT
READS SQL DATA
RETURN (SELECT pl.ProductionLineID FROM ProductionLines pl WHERE pl.ProductID = pProductID AND pl.isDeleted = 0 AND pl.ProductionDate > NOW()
  ORDER BY pl.ProductionDate, pl.ProductionLineID LIMIT 1) //

-- the VAT rate a web shop adds to the prices it shows (none when it shows them without VAT)
CREATE FUNCTION ProductVATToInclude(pCustomerID INT) RETURNS DOUBLE
READS SQL DATA
RETURN IF((SELECT c.ShowPricesIncludingVAT FROM Customers c WHERE c.CustomerID = pCustomerID), ShoppingCart_VAT(pCustomerID), NULL) //

-- on a web shop, a product given product roles of the shop is seen only by the users holding one of them
CREATE FUNCTION ProductVisibleToUser(pProductID INT, pCustomerID INT, pUserID INT, pIsWebshop BOOLEAN) RETURNS BOOLEAN
READS SQL DATA
RETURN IFNULL(pIsWebshop, 0) = 0
  OR NOT EXISTS (SELECT 1 FROM Products_ProductRoles r JOIN ProductRoles pr ON pr.ProductRoleID = r.ProductRoleID WHERE r.ProductID = pProductID AND pr.CustomerID = pCustomerID)
  OR EXISTS (SELECT 1 FROM Products_ProductRoles r JOIN Users_ProductRoles ur ON ur.ProductRoleID = r.ProductRoleID WHERE r.ProductID = pProductID AND ur.UserID = pUserID) //

CREATE PROCEDURE PreviewProductSets(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN CurrencyID INT, IN TreatWeeksAsDays BOOLEAN, IN FolderSets BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID, p.SupplierID, p.ProductBatchID, s.Name AS SupplierName, s.QualityLevel AS SupplierQualityLevel, p.ProductIdManual,
    p.ParentProductID, p.StockParentProductID, sp.DiscontinuedDate AS StockParentProductDiscontinuedDate,
    pg.ProductName, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductDescription', CustomerID) AS ProductDescription,
    p.ImageName, (SELECT MIN(pi.ProductImageID) FROM ProductImages pi WHERE pi.ProductID = p.ProductID AND pi.ImageName = p.ImageName) AS ProductImageID,
    ProductText(p.ProductID, 'Products', LanguageCode, 'ImageAlternativeText', CustomerID) AS ImageAlternativeText,
    ProductText(p.ProductID, 'Products', LanguageCode, 'ProductCardLabel', CustomerID) AS ProductCardLabel,
    ProductText(p.ProductUnitID, 'ProductUnits', LanguageCode, 'ProductUnitName', NULL) AS ProductUnitName,
    c.CurrencyID, c.Code AS CurrencyCode, c.Symbol AS CurrencySymbol,
    p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.MinimumProductionOrder, p.isInternalStockProduct,
    p.StockBalance, p.OnStockFromDate, pp.StockBalance AS ParentStockBalance, pp.OnStockFromDate AS ParentOnStockFromDate,
    prl.ProductionLineID AS PriorityProductProductionLineID,
    prl.ProductionDate, prl.DeliveryDate, ProductNearestDeliveryDate(p.ProductID) AS NearestDeliveryDate,
    ProductLineOrderedQuantity(prl.ProductionLineID) AS OrderedQuantity, ProductVATToInclude(CustomerID) AS VATPercentage,
    p.TransportationOriginCountryCode, IFNULL(ProductText(co.CountryID, 'Countries', LanguageCode, 'CountryName', NULL), co.Name) AS TransportationOriginCountryName,
    p.isMarketingProduct, p.CreationDate, pg.TotalItemsCount,
    (SELECT GROUP_CONCAT(b.ProductID) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID AND b.ProductID <> p.ProductID) AS ParentProductIDs,
    p.BrandID AS BrandId, b.Name AS BrandName, p.ProductNewEndDate,
    IF(cp.ProductDiscountPercentage IS NULL, p.ProductDiscountEndDate, cp.ProductDiscountEndDate) AS ProductDiscountEndDate,
    IFNULL(cp.ProductDiscountPercentage, p.ProductDiscountPercentage) AS ProductDiscountPercentage, TreatWeeksAsDays AS TreatDeliveryWeeksAsDaysForISPs, pg.FolderID
  FROM PreviewPage pg
  JOIN Products p ON p.ProductID = pg.ProductID
  JOIN Suppliers s ON s.SupplierID = p.SupplierID
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  LEFT JOIN Countries co ON co.Alpha2Code = p.TransportationOriginCountryCode
  LEFT JOIN Brands b ON b.BrandId = p.BrandID
  LEFT JOIN Currencies c ON c.CurrencyID = IFNULL(CurrencyID, p.CurrencyID)
  LEFT JOIN Products pp ON pp.ProductID = IFNULL(p.ParentProductID, p.StockParentProductID)
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  ORDER BY pg.Position;

  SELECT pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity,
    ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) AS Price, pr.isFixedPrice
  FROM ProductPrices pr JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT pg.ProductID FROM PreviewPage pg)
     OR pr.ProductID IN (SELECT p.ParentProductID FROM Products p JOIN PreviewPage pg ON pg.ProductID = p.ProductID)
  ORDER BY pr.ProductID, pr.MinimumQuantity;

  SELECT f.ProductID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM CustomerProductFixedLogos f JOIN PreviewPage pg ON pg.ProductID = f.ProductID
  WHERE f.CustomerID = CustomerID;

  SELECT pr.ProductID, ppp.ProductPriceID, ppp.LogoTypeID, ppp.NumberOfColors, ppp.LogoPositionID, ppp.LogoMaxAreaID, ppp.isFixedLogo,
    ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price, lt.Code AS LogoTypeCode
  FROM ProductPrintPrices ppp
  JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID
  JOIN PreviewPage pg ON pg.ProductID = pr.ProductID
  JOIN Products p ON p.ProductID = pr.ProductID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID;

  SELECT lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
    ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price, lp.isFixedPrice
  FROM ProductionLinePrices lp
  JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID
  JOIN PreviewPage pg ON pg.ProductID = pl.ProductID
  JOIN Products p ON p.ProductID = pl.ProductID;

  SELECT lp.ProductionLineID, lpp.ProductionLinePriceID, lpp.LogoTypeID, lpp.NumberOfColors, lpp.LogoPositionID, lpp.LogoMaxAreaID, lpp.isFixedLogo,
    ConvertAmount(CustomerID, p.CurrencyID, CurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price, lt.Code AS LogoTypeCode
  FROM ProductionLinePrintPrices lpp
  JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = lpp.ProductionLinePriceID
  JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID
  JOIN PreviewPage pg ON pg.ProductID = pl.ProductID
  JOIN Products p ON p.ProductID = pl.ProductID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = lpp.LogoTypeID;

  SELECT ppc.ProductID, pc.ProductColorID, pc.ColorCode, ProductText(pc.ProductColorID, 'ProductColors', LanguageCode, 'ProductColorName', NULL) AS ProductColorName, pc.ParentColorID
  FROM Products_ProductColors ppc
  JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID
  JOIN PreviewPage pg ON pg.ProductID = ppc.ProductID;

  IF IFNULL(FolderSets, 0) = 0 THEN
    SELECT cp.ProductID, cu.CustomerID, cu.Name AS CustomerName, cu.ImageName, cu.DomainName
    FROM Customers_Products cp
    JOIN Customers cu ON cu.CustomerID = cp.CustomerID
    JOIN PreviewPage pg ON pg.ProductID = cp.ProductID;
  END IF;

  SELECT fs.ProductID, fs.FutureStockID, fs.Value, fs.Date, ProductText(fs.FutureStockID, 'ProductFutureStocks', LanguageCode, 'FutureStockName', NULL) AS FutureStockName
  FROM ProductFutureStocks fs JOIN PreviewPage pg ON pg.ProductID = fs.ProductID
  ORDER BY fs.Date;

  SELECT fs.ProductID, fs.FutureStockID, fs.Value, fs.Date, ProductText(fs.FutureStockID, 'ProductFutureStocks', LanguageCode, 'FutureStockName', NULL) AS FutureStockName
  FROM ProductFutureStocks fs
  WHERE fs.ProductID IN (SELECT IFNULL(p.ParentProductID, p.StockParentProductID) FROM Products p JOIN PreviewPage pg ON pg.ProductID = p.ProductID)
     OR fs.ProductID IN (SELECT b.ProductID FROM Products b JOIN Products p ON p.ProductBatchID = b.ProductBatchID JOIN PreviewPage pg ON pg.ProductID = p.ProductID)
  ORDER BY fs.Date;

  IF IFNULL(FolderSets, 0) = 1 THEN
    SELECT DISTINCT pc.ProductColorID, pc.ColorCode, ProductText(pc.ProductColorID, 'ProductColors', LanguageCode, 'ProductColorName', NULL) AS ColorName
    FROM Products_ProductColors ppc
    JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID
    JOIN PreviewPage pg ON pg.ProductID = ppc.ProductID;
  END IF;

  SELECT d.ProductID, d.ProductDownloadID, d.URL, ProductText(d.ProductDownloadID, 'ProductDownloads', LanguageCode, 'ProductDownloadName', NULL) AS ProductDownloadName
  FROM ProductDownloads d JOIN PreviewPage pg ON pg.ProductID = d.ProductID;

END //

CREATE PROCEDURE GetProductsPreview(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10),
  IN ActiveLinkOrders BOOLEAN, IN Featured BOOLEAN, IN Christmas BOOLEAN, IN Express BOOLEAN, IN News BOOLEAN, IN Special BOOLEAN,
  IN HotDeals BOOLEAN, IN `New` BOOLEAN, IN StockBalance BOOLEAN, IN Deleted BOOLEAN, IN NotDeleted BOOLEAN, IN Visible BOOLEAN, IN Invisible BOOLEAN,
  IN FilterBatchProducts BOOLEAN, IN CategoryID INT, IN SupplierID INT, IN CurrencyID INT, IN CustomerID INT, IN ChildCustomerID INT,
  IN isAdmin BOOLEAN, IN OnlyWithoutWebshop BOOLEAN, IN OnlyWithoutWebshopCustomerID INT, IN OnlyISPs BOOLEAN, IN SortBy INT, IN SortByColorID INT,
  IN FirstSubcategoryRule BOOLEAN, IN ReturnHomePageCategoryProducts BOOLEAN, IN UserID INT, IN IsWebshop BOOLEAN, IN BrandId INT,
  IN ProductName VARCHAR(255), IN ProductMaterial VARCHAR(255), IN ProductID INT, IN Quantity INT, IN PriceFrom DECIMAL(18,4), IN PriceTo DECIMAL(18,4),
  IN DeliveryDate DATETIME, IN ColorID INT, IN ProductBlockID INT, IN ProductManualID VARCHAR(50), IN OnlyInCategoriesOfSupplierID INT,
  IN MaxDeliveryWeeks INT, IN ReturnBatchProducts BOOLEAN, IN MinimumSupplierQualityLevel INT, IN ShowPricesIncludingLogoType INT, IN SizeId INT,
  IN ProductTagIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLimit INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE vOffset INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  DECLARE vCurrencyID INT DEFAULT IFNULL(CurrencyID, (SELECT MIN(c.CurrencyID) FROM Currencies c WHERE c.IsDefault = 1));
  DECLARE vTreatWeeksAsDays BOOLEAN DEFAULT IFNULL((SELECT cu.TreatDeliveryWeeksAsDaysForISPs FROM Customers cu WHERE cu.CustomerID = CustomerID), 0);
  -- unread: ReturnBatchProducts (the other products of a product's batch always come, in ParentProductIDs and the batch sets)
  -- unread: ShowPricesIncludingLogoType (the C# adds the print prices of the logo type to the prices it reads)

  DROP TEMPORARY TABLE IF EXISTS PreviewPage;
  CREATE TEMPORARY TABLE PreviewPage AS
  SELECT x.ProductID, x.ProductName, x.TotalItemsCount, ROW_NUMBER() OVER (ORDER BY x.HasSortColor DESC, CASE WHEN SortBy = 3 THEN x.ProductIdManual END,
      CASE WHEN SortBy = 1 THEN x.ProductName END, CASE WHEN SortBy = 2 THEN x.CreationDate END DESC, x.ProductID) AS Position,
      CAST(NULL AS SIGNED) AS FolderID FROM ( -- fixed value: a catalogue page belongs to no folder
    SELECT p.ProductID, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) AS ProductName,
      COUNT(*) OVER () AS TotalItemsCount, p.ProductIdManual, p.CreationDate,
      EXISTS (SELECT 1 FROM Products_ProductColors ppc WHERE ppc.ProductID = p.ProductID AND ppc.ProductColorID = SortByColorID) AS HasSortColor
    FROM Products p
    WHERE (ProductID IS NULL OR p.ProductID = ProductID)
      AND (IFNULL(FilterBatchProducts, 0) = 0 OR p.ProductBatchID IS NULL
           OR p.ProductID = (SELECT MIN(b.ProductID) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID AND b.isDeleted = 0))
      AND ProductVisibleToUser(p.ProductID, CustomerID, UserID, IsWebshop)
      AND (DeliveryDate IS NULL OR CURDATE() + INTERVAL p.DeliveryWeeksTo WEEK <= DeliveryDate
           OR EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductID = p.ProductID AND pl.isDeleted = 0 AND pl.ProductionDate > NOW() AND pl.DeliveryDate <= DeliveryDate))
      AND ((p.isDeleted = 0 AND IFNULL(NotDeleted, 1) = 1) OR (p.isDeleted = 1 AND IFNULL(Deleted, 0) = 1))
      AND ((IFNULL(p.VisibleDate <= NOW(), 1) AND IFNULL(Visible, 1) = 1) OR (p.VisibleDate > NOW() AND IFNULL(Invisible, 0) = 1))
      AND (SupplierID IS NULL OR p.SupplierID = SupplierID)
      AND (BrandId IS NULL OR p.BrandID = BrandId)
      AND (ProductManualID IS NULL OR p.ProductIdManual LIKE CONCAT('%', ProductManualID, '%'))
      AND (IFNULL(`New`, 0) = 0 OR p.ProductNewEndDate > NOW())
      AND (IFNULL(Featured, 0) = 0 OR p.ProductFeaturedEndDate > NOW())
      AND (IFNULL(HotDeals, 0) = 0 OR p.ProductHotDealEndDate > NOW())
      AND (IFNULL(Christmas, 0) = 0 OR p.ChristmasGiftEndDate > NOW())
      AND (IFNULL(Express, 0) = 0 OR p.ExpressDeliveryEndDate > NOW())
      AND (IFNULL(News, 0) = 0 OR p.NewsEndDate > NOW())
      AND (IFNULL(Special, 0) = 0 OR p.SpecialOffersEndDate > NOW())
      AND (IFNULL(ActiveLinkOrders, 0) = 0 OR EXISTS (SELECT 1 FROM ProductionLines pl WHERE pl.ProductID = p.ProductID AND pl.ProductionDate > NOW()))
      AND (IFNULL(StockBalance, 0) = 0 OR p.StockBalance > 0)
      AND (IFNULL(OnlyISPs, 0) = 0 OR p.isInternalStockProduct = 1)
      AND (MaxDeliveryWeeks IS NULL OR p.DeliveryWeeksTo <= MaxDeliveryWeeks)
      AND (CategoryID IS NULL OR EXISTS (SELECT 1 FROM Products_Categories pc JOIN Categories c ON c.CategoryID = pc.CategoryID WHERE pc.ProductID = p.ProductID
           AND (pc.CategoryID = CategoryID OR IFNULL(FirstSubcategoryRule, 0) = 1 AND c.ParentID = CategoryID)))
      AND (ColorID IS NULL OR EXISTS (SELECT 1 FROM Products_ProductColors ppc WHERE ppc.ProductID = p.ProductID AND ppc.ProductColorID = ColorID))
      AND (SizeId IS NULL OR EXISTS (SELECT 1 FROM Products_ProductSizes ppz WHERE ppz.ProductID = p.ProductID AND ppz.ProductSizeID = SizeId))
      AND (ProductBlockID IS NULL OR EXISTS (SELECT 1 FROM ProductBlocks_Products bp WHERE bp.ProductID = p.ProductID AND bp.ProductBlockID = ProductBlockID))
      AND (ProductTagIDs IS NULL OR EXISTS (SELECT 1 FROM Products_ProductTags ppt
           JOIN JSON_TABLE(ProductTagIDs, '$[*]' COLUMNS(ProductTagID INT PATH '$.ProductTagID')) j ON j.ProductTagID = ppt.ProductTagID WHERE ppt.ProductID = p.ProductID))
      AND (MinimumSupplierQualityLevel IS NULL OR EXISTS (SELECT 1 FROM Suppliers s WHERE s.SupplierID = p.SupplierID AND s.QualityLevel >= MinimumSupplierQualityLevel))
      AND (OnlyInCategoriesOfSupplierID IS NULL OR EXISTS (SELECT 1 FROM Products_Categories pc JOIN Categories c ON c.CategoryID = pc.CategoryID
           WHERE pc.ProductID = p.ProductID AND c.SupplierID = OnlyInCategoriesOfSupplierID))
      AND (PriceFrom IS NULL AND PriceTo IS NULL OR EXISTS (SELECT 1 FROM ProductPrices pr WHERE pr.ProductID = p.ProductID
           AND (Quantity IS NULL OR Quantity BETWEEN pr.MinimumQuantity AND pr.MaximumQuantity)
           AND ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) >= IFNULL(PriceFrom, 0)
           AND (PriceTo IS NULL OR ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) <= PriceTo)))
      AND (CustomerID IS NULL OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = IFNULL(ChildCustomerID, CustomerID)
           AND (cp.IsPublished = 1 OR IFNULL(isAdmin, 0) = 1)))
      AND (IFNULL(OnlyWithoutWebshop, 0) = 0 OR NOT EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND (OnlyWithoutWebshopCustomerID IS NULL OR cp.CustomerID = OnlyWithoutWebshopCustomerID)))
      AND (ProductName IS NULL OR ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) LIKE CONCAT('%', ProductName, '%'))
      AND (ProductMaterial IS NULL OR ProductText(p.ProductID, 'Products', LanguageCode, 'Material', CustomerID) LIKE CONCAT('%', ProductMaterial, '%'))
  ) x
  ORDER BY Position
  LIMIT vLimit OFFSET vOffset;

  CALL PreviewProductSets(LanguageCode, CustomerID, vCurrencyID, vTreatWeeksAsDays, 0, @PreviewSetsReturn);

  SELECT cu.HomePageCategoryID, ProductText(cu.HomePageCategoryID, 'Categories', LanguageCode, 'CategoryName', NULL) AS HomePageCategoryName
  FROM Customers cu
  WHERE cu.CustomerID = CustomerID AND cu.HomePageCategoryID IS NOT NULL AND IFNULL(ReturnHomePageCategoryProducts, 0) = 1;

  IF IFNULL(ReturnHomePageCategoryProducts, 0) = 1 AND EXISTS (SELECT 1 FROM Customers cu WHERE cu.CustomerID = CustomerID AND cu.HomePageCategoryID IS NOT NULL) THEN
    DELETE FROM PreviewPage;
    INSERT INTO PreviewPage (ProductID, ProductName, TotalItemsCount, Position)
    SELECT x.ProductID, x.ProductName, x.TotalItemsCount, x.ProductID FROM (
      SELECT p.ProductID, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) AS ProductName, COUNT(*) OVER () AS TotalItemsCount
      FROM Products p
      JOIN Customers cu ON cu.CustomerID = CustomerID
      JOIN Products_Categories pc ON pc.ProductID = p.ProductID AND pc.CategoryID = cu.HomePageCategoryID
      JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1
      WHERE p.isDeleted = 0 AND IFNULL(p.VisibleDate <= NOW(), 1)
    ) x
    ORDER BY x.ProductID
    LIMIT vLimit;
    CALL PreviewProductSets(LanguageCode, CustomerID, vCurrencyID, vTreatWeeksAsDays, 0, @PreviewSetsReturn);
  END IF;

  DROP TEMPORARY TABLE PreviewPage;
END //

CREATE PROCEDURE GetProductName(IN SearchName VARCHAR(255), IN LanguageCode VARCHAR(10), IN CustomerID INT, IN UserID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT DISTINCT x.ProductName FROM (
    SELECT ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) AS ProductName
    FROM Products p
    WHERE p.isDeleted = 0 AND IFNULL(p.VisibleDate <= NOW(), 1)
      AND (IFNULL(CustomerID, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1))
      AND ProductVisibleToUser(p.ProductID, CustomerID, UserID, IFNULL(CustomerID, 0) <> 0)
  ) x
  WHERE x.ProductName LIKE CONCAT('%', SearchName, '%')
  ORDER BY x.ProductName;
END //

CREATE PROCEDURE GetProductMaterials(IN SearchMaterial VARCHAR(255), IN LanguageCode VARCHAR(10), IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT DISTINCT x.ProductMaterial FROM (
    SELECT ProductText(p.ProductID, 'Products', LanguageCode, 'Material', CustomerID) AS ProductMaterial
    FROM Products p
    WHERE p.isDeleted = 0 AND IFNULL(p.VisibleDate <= NOW(), 1)
      AND (IFNULL(CustomerID, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID AND cp.IsPublished = 1))
  ) x
  WHERE x.ProductMaterial LIKE CONCAT('%', SearchMaterial, '%')
  ORDER BY x.ProductMaterial;
END //

CREATE PROCEDURE GetProductsAdminSearch(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN SupplierID INT, IN UndersupplierID INT,
  IN CustomerID INT, IN ProductIdManual VARCHAR(50), IN ProductIdManualExact VARCHAR(50), IN OnlyInactive BOOLEAN, IN OnlyActive BOOLEAN,
  IN OnlyWithoutWebshop BOOLEAN, IN PendingUpdate BOOLEAN, IN OnlyWithStockAlarm BOOLEAN, IN DontShowDeleted BOOLEAN, IN OnlyProductionProducts BOOLEAN,
  IN UndersupplierProductID VARCHAR(50), IN IncludeChildCustomers BOOLEAN, IN LoggedInCustomerID INT, IN ShowMappedCustomers BOOLEAN,
  IN InternalstockProducts BOOLEAN, IN ProductName VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vOffset INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT p.ProductID, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', NULL) AS ProductName, p.SupplierID, s.Name AS SupplierName,
    p.ProductIdManual, p.ParentProductID, p.StockParentProductID, p.ProductBatchID, p.OriginalProductID, p.ImageName,
    p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.MinimumProductionOrder, p.isInternalStockProduct, p.StockBalance,
    p.VisibleDate, p.DiscontinuedDate, p.isDeleted, p.isMarketingProduct, p.isImported, p.ProductionProductID, p.UndersupplierProductID,
    COUNT(*) OVER () AS TotalItemsCount,
    IF(IFNULL(ShowMappedCustomers, 0) = 1, (SELECT GROUP_CONCAT(mc.Name ORDER BY mc.Name SEPARATOR ', ') FROM Customers_Products mp
       JOIN Customers mc ON mc.CustomerID = mp.CustomerID WHERE mp.ProductID = p.ProductID), cu.Name) AS CustomerName,
    CASE WHEN p.CustomerID IS NULL THEN 'Platform' WHEN p.CustomerID = LoggedInCustomerID THEN 'Editable' ELSE 'Customer' END AS EditableType,
    p.CustomerID
  FROM Products p
  JOIN Suppliers s ON s.SupplierID = p.SupplierID
  LEFT JOIN Customers cu ON cu.CustomerID = p.CustomerID
  WHERE (SupplierID IS NULL OR p.SupplierID = SupplierID)
    AND (UndersupplierID IS NULL OR p.UndersupplierID = UndersupplierID)
    AND (CustomerID IS NULL OR p.CustomerID = CustomerID
         OR EXISTS (SELECT 1 FROM Customers_Products cp LEFT JOIN Customers cc ON cc.CustomerID = cp.CustomerID
                    WHERE cp.ProductID = p.ProductID AND (cp.CustomerID = CustomerID OR (IFNULL(IncludeChildCustomers, 0) = 1 AND cc.ParentCustomerID = CustomerID))))
    AND (ProductIdManual IS NULL OR p.ProductIdManual LIKE CONCAT('%', ProductIdManual, '%'))
    AND (ProductIdManualExact IS NULL OR p.ProductIdManual = ProductIdManualExact)
    AND (IFNULL(OnlyInactive, 0) = 0 OR p.isDeleted = 1)
    AND (IFNULL(OnlyActive, 0) = 0 OR p.isDeleted = 0)
    AND (IFNULL(DontShowDeleted, 0) = 0 OR p.isDeleted = 0)
    AND (IFNULL(OnlyWithoutWebshop, 0) = 0 OR NOT EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = p.ProductID))
    AND (IFNULL(OnlyWithStockAlarm, 0) = 0 OR p.StockBalance <= p.StockBalanceAlert)
    AND (IFNULL(PendingUpdate, 0) = 0 OR p.UpdateReminderDate <= NOW())
    AND (IFNULL(OnlyProductionProducts, 0) = 0 OR p.ProductionProductID IS NOT NULL)
    AND (IFNULL(InternalstockProducts, 0) = 0 OR p.isInternalStockProduct = 1)
    AND (UndersupplierProductID IS NULL OR p.UndersupplierProductID = UndersupplierProductID)
    AND (ProductName IS NULL OR ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', NULL) LIKE CONCAT('%', ProductName, '%'))
  ORDER BY p.ProductID
  LIMIT PageSize OFFSET vOffset;
END //

CREATE FUNCTION ProductIsPublished(ProductID INT, CustomerID INT) RETURNS BOOLEAN
READS SQL DATA
BEGIN
  RETURN NOT EXISTS (SELECT 1 FROM Customers_Products cp WHERE cp.ProductID = ProductID AND cp.IsPublished = 0 AND (CustomerID IS NULL OR cp.CustomerID = CustomerID));
END //

CREATE PROCEDURE GetStockAlerts(IN PageSize INT, IN PageIndex INT, IN LanguageCode VARCHAR(10), IN CustomerID INT, IN WebshopID INT,
  IN AlertType INT, IN IncludeChildCustomers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vOffset INT DEFAULT (PageIndex - 1) * PageSize;
  DROP TEMPORARY TABLE IF EXISTS StockAlertRows;
  CREATE TEMPORARY TABLE StockAlertRows AS
  SELECT a.* FROM (
    SELECT p.ProductID, p.SupplierID, p.ProductIdManual, ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', NULL) AS ProductName,
      IFNULL(p.ImageName, '') AS ImageName, IFNULL(p.StockBalance, 0) AS StockValue, p.StockBalanceAlert,
      CASE WHEN p.DiscontinuedDate IS NOT NULL THEN DATEDIFF(p.DiscontinuedDate, NOW()) END AS ExpiresInDays,
      CASE WHEN p.StockBalance <= p.StockBalanceAlert THEN 1 ELSE 2 END AS AlertType
    FROM Products p
    WHERE p.isDeleted = 0
      AND (p.StockBalance <= p.StockBalanceAlert OR p.DiscontinuedDate > NOW())
      AND (IFNULL(WebshopID, CustomerID) IS NULL OR p.CustomerID = IFNULL(WebshopID, CustomerID)
           OR EXISTS (SELECT 1 FROM Customers_Products cp LEFT JOIN Customers cc ON cc.CustomerID = cp.CustomerID
                      WHERE cp.ProductID = p.ProductID AND (cp.CustomerID = IFNULL(WebshopID, CustomerID)
                        OR (IFNULL(IncludeChildCustomers, 0) = 1 AND cc.ParentCustomerID = IFNULL(WebshopID, CustomerID)))))
  ) a;

  SELECT r.ProductID, r.SupplierID, r.ProductIdManual, r.ProductName, r.ImageName, r.StockValue, r.StockBalanceAlert,
    ProductIsPublished(r.ProductID, IFNULL(WebshopID, CustomerID)) AS IsPublished,
    r.ExpiresInDays, r.AlertType
  FROM StockAlertRows r
  WHERE AlertType IS NULL OR r.AlertType = AlertType
  ORDER BY r.ProductID
  LIMIT PageSize OFFSET vOffset;

  SELECT cp.ProductID, cu.CustomerID, cu.Name AS CustomerName, cp.isApproved, cp.IsPublished AS IsOriginalProductPublished, cu.ImageName, cu.DomainName
  FROM Customers_Products cp
  JOIN Customers cu ON cu.CustomerID = cp.CustomerID
  JOIN StockAlertRows r ON r.ProductID = cp.ProductID;

  SELECT CAST(IFNULL(SUM(AlertType IS NULL OR r.AlertType = AlertType), 0) AS SIGNED) AS TotalItemsCount, CAST(COUNT(*) AS SIGNED) AS TotalItemsCountAllStatuses,
    CAST(IFNULL(SUM(r.AlertType = 1), 0) AS SIGNED) AS Status1Count, CAST(IFNULL(SUM(r.AlertType = 2), 0) AS SIGNED) AS Status2Count
  FROM StockAlertRows r;

  DROP TEMPORARY TABLE StockAlertRows;
END //

CREATE PROCEDURE GetProductsforSitemap(IN CustomerID INT, IN LanguageCode VARCHAR(10), IN DateFrom DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID, p.SupplierID, p.ProductIdManual, IFNULL(p.ImageName, '') AS ImageName,
    ProductText(p.ProductID, 'Products', LanguageCode, 'ImageAlternativeText', CustomerID) AS ImageAlternativeText,
    ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', CustomerID) AS ProductName, cu.DomainName AS SubDomain
  FROM Customers_Products cp
  JOIN Products p ON p.ProductID = cp.ProductID
  LEFT JOIN Customers cu ON cu.CustomerID = cp.CustomerID
  WHERE cp.CustomerID = CustomerID AND cp.IsPublished = 1 AND p.isDeleted = 0 AND IFNULL(p.VisibleDate <= NOW(), 1)
    AND (DateFrom IS NULL OR p.LastUpdateDate >= DateFrom)
  ORDER BY p.ProductID;

  SELECT pc.ProductID, c.CategoryID, ProductText(c.CategoryID, 'Categories', LanguageCode, 'CategoryName', NULL) AS CategoryName,
    ProductText(c.ParentID, 'Categories', LanguageCode, 'CategoryName', NULL) AS SubCategoryName, c.CustomerID, cu.Name AS CustomerName
  FROM Products_Categories pc
  JOIN Categories c ON c.CategoryID = pc.CategoryID
  JOIN Customers_Products cp ON cp.ProductID = pc.ProductID AND cp.CustomerID = CustomerID
  LEFT JOIN Customers cu ON cu.CustomerID = c.CustomerID
  WHERE pc.CustomerID IN (0, CustomerID);
END //

CREATE PROCEDURE GetProductImageData(IN ProductImageID INT, IN IsCustomerImage INT, OUT RETURN_VALUE INT)
BEGIN
  IF IFNULL(IsCustomerImage, 0) = 1 THEN
    SELECT i.ImageName, p.ProductIdManual, p.SupplierID
    FROM CustomerProductImages i JOIN Products p ON p.ProductID = i.ProductID
    WHERE i.ProductImageID = ProductImageID;
  ELSE
    SELECT i.ImageName, p.ProductIdManual, p.SupplierID
    FROM ProductImages i JOIN Products p ON p.ProductID = i.ProductID
    WHERE i.ProductImageID = ProductImageID;
  END IF;
END //

CREATE PROCEDURE GetExportProductsId(IN SupplierId INT, IN UpdatedAfterDate DATETIME, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID AS ProductId FROM Products p
  WHERE p.SupplierID = SupplierId AND p.isDeleted = 0 AND p.LastUpdateDate >= UpdatedAfterDate
  ORDER BY p.ProductID;
END //

CREATE PROCEDURE GetExportSelectedProductsData(IN selectedProductIds LONGTEXT, IN selectedCustomers LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS ExportProducts;
  CREATE TEMPORARY TABLE ExportProducts AS
  SELECT DISTINCT j.ProductId AS ProductID FROM JSON_TABLE(selectedProductIds, '$[*]' COLUMNS(ProductId INT PATH '$.ProductId')) j;
  DROP TEMPORARY TABLE IF EXISTS ExportCustomers;
  CREATE TEMPORARY TABLE ExportCustomers AS
  SELECT DISTINCT j.ID AS CustomerID FROM JSON_TABLE(IFNULL(selectedCustomers, '[]'), '$[*]' COLUMNS(ID INT PATH '$.ID')) j;

  SELECT p.ProductID, p.SupplierID, p.ProductIdManual, p.MinimumOrder, p.MinimumProductionOrder, p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.ImageName,
    p.PiecesPerUnit, p.FixedUnits, p.UnitWeight, p.UnitHeight, p.UnitWidth, p.UnitDepth, p.UnitDiameter, p.UnitsPerCarton,
    p.CartonWeight, p.CartonHeight, p.CartonWidth, p.CartonDepth, p.UnitsOnPallet, p.SupplierFamilyCode, p.CurrencyID, p.PrintPricesCurrencyID,
    p.AllowOrderSketch, p.SketchPrice, p.SupplierProductBrand, p.SupplierIntraCode, p.CountryOfOrigin, p.isInternalStockProduct AS IsInternalStockProduct,
    p.StockBalance, p.ProductUnitID, p.CreationDate, p.TransportationOriginCountryCode, p.AllowOrderSampleWithoutLogo, p.AllowOrderSampleWithLogo,
    p.SampleWithoutLogoDeliveryDays, p.SampleWithLogoDeliveryDays, p.SampleWithoutLogoPrice, p.SampleWithLogoPrice,
    p.UndersupplierID, p.UndersupplierProductID, p.ProductBatchID, p.isImported AS IsImported, p.DiscontinuedDate
  FROM Products p JOIN ExportProducts e ON e.ProductID = p.ProductID
  ORDER BY p.ProductID;

  SELECT t.TranslationID, t.LanguageID, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN ExportProducts e ON e.ProductID = t.ObjectID
  WHERE t.ObjectType = 'Products';

  SELECT pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity, pr.Price, ec.CustomerID,
    (SELECT r.Percentage FROM CustomerFee cf JOIN CustomerFeeRates r ON r.CustomerFeeID = cf.CustomerFeeID
     WHERE cf.CustomerID = ec.CustomerID AND cf.ChildCustomerID IS NULL AND cf.ValidFrom <= NOW() AND NOW() < cf.ValidTo
       AND r.ProductPricePosition = ShoppingCart_PricePosition(pr.ProductPriceID) LIMIT 1) AS GlobalFeePercentage, f.CustomerFeePercentage
  FROM ProductPrices pr
  JOIN ExportProducts e ON e.ProductID = pr.ProductID
  CROSS JOIN ExportCustomers ec
  LEFT JOIN ProductPriceCustomerFees f ON f.ProductPriceID = pr.ProductPriceID AND f.CustomerID = ec.CustomerID
  ORDER BY pr.ProductID, ec.CustomerID, pr.MinimumQuantity;

  SELECT fs.FutureStockID, fs.ProductID AS ProductId, fs.Value AS Quantity, fs.Date
  FROM ProductFutureStocks fs JOIN ExportProducts e ON e.ProductID = fs.ProductID;

  SELECT ppc.ProductID, ppc.ProductColorID, ppc.MOQ
  FROM Products_ProductColors ppc JOIN ExportProducts e ON e.ProductID = ppc.ProductID;

  SELECT pi.ProductImageID, pi.ProductID AS ProductId, pi.ImageName, pi.LogoPositionID, pi.ProductColorID
  FROM ProductImages pi JOIN ExportProducts e ON e.ProductID = pi.ProductID;

  SELECT ppp.ProductPrintPriceID, ppp.ProductPriceID, ppp.LogoTypeID, ppp.LogoPositionID, ppp.NumberOfColors, ppp.IsFullColourPrint, ppp.LogoMaxAreaID,
    ppp.isFixedLogo AS IsFixedLogo, ppp.IsDefault, ppp.Price, ppp.ScreenChargesCost, ppp.SetupCost, ppp.HandlingCost, ppp.HandlingCostType, ppp.ToolCost,
    ppp.SupplierPrintTechniqueID
  FROM ProductPrintPrices ppp
  JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID
  JOIN ExportProducts e ON e.ProductID = pr.ProductID;

  SELECT t.TranslationID, t.LanguageID, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductPrintPrices ppp ON ppp.ProductPrintPriceID = t.ObjectID
  JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID
  JOIN ExportProducts e ON e.ProductID = pr.ProductID
  WHERE t.ObjectType = 'ProductPrintPrices';

  SELECT ps.ProductID, ps.ProductSizeID
  FROM Products_ProductSizes ps JOIN ExportProducts e ON e.ProductID = ps.ProductID;

  SELECT DISTINCT po.ProductID, o.ProductPropertyID
  FROM Products_ProductOptions po JOIN ProductOptions o ON o.ProductOptionID = po.ProductOptionID JOIN ExportProducts e ON e.ProductID = po.ProductID;

  SELECT po.ProductID, po.ProductOptionID
  FROM Products_ProductOptions po JOIN ExportProducts e ON e.ProductID = po.ProductID;

  SELECT ac.ProductAdditionalCostID, ac.ProductID, ac.Price, ac.CurrencyID, ac.ProductAdditionalCostTypeID, ac.isOptional
  FROM Products_ProductAdditionalCosts ac JOIN ExportProducts e ON e.ProductID = ac.ProductID;

  SELECT aco.ProductAdditionalCostOptionID, o.ProductAdditionalCostID, aco.ProductID, aco.Price
  FROM Products_ProductAdditionalCostOptions aco
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
  JOIN ExportProducts e ON e.ProductID = aco.ProductID;

  SELECT CAST(ROW_NUMBER() OVER (ORDER BY pc.ProductID, pc.CategoryID) AS SIGNED) AS ID, pc.ProductID, pc.CategoryID
  FROM Products_Categories pc JOIN ExportProducts e ON e.ProductID = pc.ProductID
  WHERE pc.CustomerID = 0 OR pc.CustomerID IN (SELECT ec.CustomerID FROM ExportCustomers ec);

  DROP TEMPORARY TABLE ExportProducts;
  DROP TEMPORARY TABLE ExportCustomers;
END //

CREATE PROCEDURE GetExportFullStocksProducts(OUT RETURN_VALUE INT)
BEGIN
  SELECT CAST(p.ProductID AS CHAR) AS ProductId, p.ProductIdManual, p.StockBalance, fs.Value AS FutureStockQuantity, fs.Date
  FROM Products p
  LEFT JOIN ProductFutureStocks fs ON fs.ProductID = p.ProductID
  WHERE p.isDeleted = 0
  ORDER BY p.ProductID, fs.Date;
END //

CREATE PROCEDURE CategoriesExport(OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CategoryID, c.ParentID, c.CustomerID, c.SupplierCategoryID FROM Categories c WHERE c.isDeleted = 0 AND c.CustomerID IS NULL ORDER BY c.CategoryID;
  SELECT c.CategoryID, c.ParentID, c.CustomerID, c.SupplierCategoryID FROM Categories c WHERE c.isDeleted = 0 AND c.CustomerID IS NOT NULL ORDER BY c.CategoryID;
  SELECT t.TranslationID, t.LanguageID, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Categories c ON c.CategoryID = t.ObjectID
  WHERE t.ObjectType = 'Categories' AND c.isDeleted = 0;
END //

CREATE PROCEDURE GetCustomerProduct(IN CustomerID INT, IN ProductID INT, IN IncludeChildCustomers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vLanguageCode VARCHAR(10) DEFAULT (SELECT l.Code FROM Languages l WHERE l.IsDefault = 1 LIMIT 1);
  DROP TEMPORARY TABLE IF EXISTS ProductCustomerSet;
  CREATE TEMPORARY TABLE ProductCustomerSet AS
  SELECT c.CustomerID FROM Customers_Products c
  WHERE c.ProductID = ProductID
    AND (c.CustomerID = CustomerID OR (IFNULL(IncludeChildCustomers, 0) = 1 AND c.CustomerID IN (SELECT cu.CustomerID FROM Customers cu WHERE cu.ParentCustomerID = CustomerID)));

  SELECT cp.CustomerID, p.SupplierID, p.ProductIdManual, cp.ImageName AS CustomerImageName, IFNULL(p.ImageName, '') AS OriginalImageName,
    CAST(IFNULL(cp.IsLogoDisabled, 0) AS SIGNED) AS IsLogoDisabled, CAST(IFNULL(cp.IsSampleWithoutLogoDisabled, 0) AS SIGNED) AS IsSampleWithoutLogoDisabled,
    CAST(IFNULL(cp.IsSampleWithLogoDisabled, 0) AS SIGNED) AS IsSampleWithLogoDisabled, cp.UnitHeight, cp.UnitWidth, cp.UnitDepth, cp.HSCode,
    cu.Name AS CustomerName, cp.ProductDiscountEndDate, cp.ProductDiscountPercentage
  FROM Products p
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s)
  LEFT JOIN Customers cu ON cu.CustomerID = cp.CustomerID
  WHERE p.ProductID = ProductID
  ORDER BY cp.CustomerID;

  SELECT f.CustomerID, f.LogoTypeID, lt.Code AS LogoTypeName, f.NumberOfColors, f.LogoPositionID,
    ProductText(f.LogoPositionID, 'LogoPositions', vLanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription,
    f.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription
  FROM CustomerProductFixedLogos f LEFT JOIN LogoTypes lt ON lt.LogoTypeID = f.LogoTypeID LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = f.LogoMaxAreaID
  WHERE f.ProductID = ProductID AND f.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s);

  SELECT DISTINCT ppp.LogoTypeID, lt.Code AS LogoTypeName, ppp.NumberOfColors, ppp.isFixedLogo, ppp.LogoPositionID,
    ProductText(ppp.LogoPositionID, 'LogoPositions', vLanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription,
    ppp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE pr.ProductID = ProductID;

  SELECT i.CustomerID, i.ProductImageID, i.ProductID, i.ImageName, i.LargeImageName, i.Position, i.LogoPositionID, i.ProductColorID, i.ShowInProductDetails
  FROM CustomerProductImages i
  WHERE i.ProductID = ProductID AND i.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s)
  ORDER BY i.Position;

  SELECT t.CustomerID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM CustomerProductTranslations t
  JOIN CustomerProductImages i ON i.ProductImageID = t.ObjectID AND i.CustomerID = t.CustomerID
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductImages' AND i.ProductID = ProductID AND i.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s);

  SELECT i.ProductImageID, i.ProductID, i.ImageName, i.LargeImageName, i.Position, i.LogoPositionID, i.ProductColorID, i.ShowInProductDetails
  FROM ProductImages i WHERE i.ProductID = ProductID ORDER BY i.Position;

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductImages i ON i.ProductImageID = t.ObjectID
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'ProductImages' AND i.ProductID = ProductID;

  SELECT t.CustomerID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM CustomerProductTranslations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID AND t.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s);

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID;

  SELECT DISTINCT ppp.LogoPositionID, MAX(ma.Width) AS LogoWidth, MAX(ma.Height) AS LogoHeight, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault,
    ProductText(ppp.LogoPositionID, 'LogoPositions', vLanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE pr.ProductID = ProductID AND ppp.LogoPositionID IS NOT NULL
  GROUP BY ppp.LogoPositionID;

  SELECT ppp.LogoMaxAreaID, MAX(ma.Width) AS Width, MAX(ma.Height) AS Height, MAX(ma.Surface) AS Surface, MAX(ma.Diameter) AS Diameter,
    CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault, MAX(ma.Description) AS LogoMaxAreaDescription
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE pr.ProductID = ProductID AND ppp.LogoMaxAreaID IS NOT NULL
  GROUP BY ppp.LogoMaxAreaID;

  SELECT ppp.LogoTypeID, IFNULL(ProductText(ppp.LogoTypeID, 'LogoTypes', vLanguageCode, 'LogoTypeName', NULL), MAX(lt.Code)) AS LogoTypeName,
    ProductText(ppp.LogoTypeID, 'LogoTypes', vLanguageCode, 'LogoTypeDescription', NULL) AS LogoTypeDescription,
    CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  WHERE pr.ProductID = ProductID
  GROUP BY ppp.LogoTypeID;

  SELECT pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity, pr.Price, pr.isFixedPrice, pr.ProductPricePosition
  FROM ProductPrices pr WHERE pr.ProductID = ProductID ORDER BY pr.MinimumQuantity;

  SELECT pr.ProductID, f.ProductPriceID, f.ProductPriceCustomerFeeID, f.CustomerID, cu.Name AS CustomerName, f.CustomerFeePercentage
  FROM ProductPriceCustomerFees f
  JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID
  LEFT JOIN Customers cu ON cu.CustomerID = f.CustomerID
  WHERE pr.ProductID = ProductID AND f.CustomerID IN (SELECT s.CustomerID FROM ProductCustomerSet s);

  DROP TEMPORARY TABLE ProductCustomerSet;
END //

CREATE PROCEDURE UpdateCustomerProduct(IN CustomerID INT, IN ProductID INT, IN ImageName VARCHAR(255), IN IsLogoDisabled BOOLEAN,
  IN IsSampleWithoutLogoDisabled BOOLEAN, IN IsSampleWithLogoDisabled BOOLEAN, IN UnitHeight DOUBLE, IN UnitWidth DOUBLE, IN UnitDepth DOUBLE,
  IN ProductDiscountPercentage INT, IN ProductDiscountEndDate DATETIME, IN HSCode VARCHAR(50),
  IN CustomerProductFixedLogosTableParameter LONGTEXT, IN CustomerProductImagesTableParameter LONGTEXT, IN CustomerProductImagesTranslationsTableParameter LONGTEXT,
  IN CustomerProductTranslationsTableParameter LONGTEXT, IN ProductPricesTableParameter LONGTEXT, IN ProductPriceCustomerFeesTableParameter LONGTEXT,
  OUT RETURN_VALUE INT)
BEGIN
  DECLARE i INT DEFAULT 0;
  DECLARE vUID VARCHAR(50);
  DECLARE vImageID INT;
  -- unread: ProductPricesTableParameter (a shop changes none of the product's prices; each fee row names its price itself)

  INSERT INTO Customers_Products (CustomerID, ProductID, ImageName, IsLogoDisabled, IsSampleWithoutLogoDisabled, IsSampleWithLogoDisabled,
    UnitHeight, UnitWidth, UnitDepth, HSCode, ProductDiscountPercentage, ProductDiscountEndDate)
  VALUES (CustomerID, ProductID, ImageName, IFNULL(IsLogoDisabled, 0), IFNULL(IsSampleWithoutLogoDisabled, 0), IFNULL(IsSampleWithLogoDisabled, 0),
    UnitHeight, UnitWidth, UnitDepth, HSCode, ProductDiscountPercentage, ProductDiscountEndDate)
  ON DUPLICATE KEY UPDATE ImageName = IFNULL(VALUES(ImageName), Customers_Products.ImageName), IsLogoDisabled = VALUES(IsLogoDisabled),
    IsSampleWithoutLogoDisabled = VALUES(IsSampleWithoutLogoDisabled), IsSampleWithLogoDisabled = VALUES(IsSampleWithLogoDisabled),
    UnitHeight = VALUES(UnitHeight), UnitWidth = VALUES(UnitWidth), UnitDepth = VALUES(UnitDepth), HSCode = VALUES(HSCode),
    ProductDiscountPercentage = VALUES(ProductDiscountPercentage), ProductDiscountEndDate = VALUES(ProductDiscountEndDate);

  IF CustomerProductFixedLogosTableParameter IS NOT NULL THEN
    DELETE f FROM CustomerProductFixedLogos f WHERE f.CustomerID = CustomerID AND f.ProductID = ProductID;
    INSERT INTO CustomerProductFixedLogos (CustomerID, ProductID, LogoTypeID, NumberOfColors, LogoPositionID, LogoMaxAreaID)
    SELECT CustomerID, ProductID, j.LogoTypeID, IFNULL(j.NumberOfColors, 0), j.LogoPositionID, j.LogoMaxAreaID
    FROM JSON_TABLE(CustomerProductFixedLogosTableParameter, '$[*]' COLUMNS(LogoTypeID INT PATH '$.LogoTypeID', NumberOfColors INT PATH '$.NumberOfColors',
      LogoPositionID INT PATH '$.LogoPositionID', LogoMaxAreaID INT PATH '$.LogoMaxAreaID')) j;
  END IF;

  IF CustomerProductImagesTableParameter IS NOT NULL THEN
    DELETE t FROM CustomerProductTranslations t JOIN CustomerProductImages ci ON ci.ProductImageID = t.ObjectID
    WHERE t.ObjectType = 'ProductImages' AND ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
    DELETE ci FROM CustomerProductImages ci WHERE ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
    WHILE i < JSON_LENGTH(CustomerProductImagesTableParameter) DO
      IF IFNULL(JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].Action')), '') <> 'delete' THEN
        INSERT INTO CustomerProductImages (CustomerID, ProductID, ImageName, LargeImageName, Position, LogoPositionID, ProductColorID, ShowInProductDetails)
        VALUES (CustomerID, ProductID, JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].ImageName')),
          JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].LargeImageName')),
          JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].Position')),
          JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].LogoPositionID')),
          JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].ProductColorID')),
          IFNULL(JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].ShowInProductDetails')), 'True') IN ('True', 'true', '1'));
        SET vImageID = LAST_INSERT_ID();
        SET vUID = JSON_VALUE(CustomerProductImagesTableParameter, CONCAT('$[', i, '].UID'));
        INSERT INTO CustomerProductTranslations (CustomerID, LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
        SELECT CustomerID, IFNULL(j.LanguageID, l.LanguageID), vImageID, 'ProductImages', j.PropertyName, j.PropertyValue
        FROM JSON_TABLE(IFNULL(CustomerProductImagesTranslationsTableParameter, '[]'), '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID',
          LanguageCode VARCHAR(10) PATH '$.LanguageCode', PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue',
          ParentUID VARCHAR(50) PATH '$.ParentUID', Action VARCHAR(20) PATH '$.Action')) j
        LEFT JOIN Languages l ON l.Code = j.LanguageCode
        WHERE j.ParentUID = vUID AND IFNULL(j.Action, '') <> 'delete';
      END IF;
      SET i = i + 1;
    END WHILE;
  END IF;

  IF CustomerProductTranslationsTableParameter IS NOT NULL THEN
    DELETE t FROM CustomerProductTranslations t WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID AND t.CustomerID = CustomerID;
    INSERT INTO CustomerProductTranslations (CustomerID, LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
    SELECT CustomerID, IFNULL(j.LanguageID, l.LanguageID), ProductID, 'Products', j.PropertyName, j.PropertyValue
    FROM JSON_TABLE(CustomerProductTranslationsTableParameter, '$[*]' COLUMNS(LanguageID INT PATH '$.LanguageID', LanguageCode VARCHAR(10) PATH '$.LanguageCode',
      PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue')) j
    LEFT JOIN Languages l ON l.Code = j.LanguageCode
    WHERE j.PropertyValue IS NOT NULL;
  END IF;

  IF ProductPriceCustomerFeesTableParameter IS NOT NULL THEN
    DELETE f FROM ProductPriceCustomerFees f JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID
    WHERE pr.ProductID = ProductID AND f.CustomerID = CustomerID;
    INSERT INTO ProductPriceCustomerFees (ProductPriceID, CustomerID, CustomerFeePercentage)
    SELECT j.ProductPriceID, CustomerID, j.CustomerFeePercentage
    FROM JSON_TABLE(ProductPriceCustomerFeesTableParameter, '$[*]' COLUMNS(ProductPriceID INT PATH '$.ProductPriceID',
      CustomerFeePercentage DOUBLE PATH '$.CustomerFeePercentage', Action VARCHAR(20) PATH '$.Action')) j
    JOIN ProductPrices pr ON pr.ProductPriceID = j.ProductPriceID AND pr.ProductID = ProductID
    WHERE IFNULL(j.Action, '') <> 'delete';
  END IF;

  SET RETURN_VALUE = 1;
END //

CREATE PROCEDURE DeleteCustomerProduct(IN CustomerID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE t FROM CustomerProductTranslations t JOIN CustomerProductImages ci ON ci.ProductImageID = t.ObjectID
  WHERE t.ObjectType = 'ProductImages' AND ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
  DELETE ci FROM CustomerProductImages ci WHERE ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
  DELETE t FROM CustomerProductTranslations t WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID AND t.CustomerID = CustomerID;
  DELETE f FROM CustomerProductFixedLogos f WHERE f.CustomerID = CustomerID AND f.ProductID = ProductID;
  DELETE f FROM ProductPriceCustomerFees f JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID WHERE pr.ProductID = ProductID AND f.CustomerID = CustomerID;
  UPDATE Customers_Products cp SET cp.ImageName = NULL, cp.IsLogoDisabled = 0, cp.IsSampleWithoutLogoDisabled = 0, cp.IsSampleWithLogoDisabled = 0,
    cp.UnitHeight = NULL, cp.UnitWidth = NULL, cp.UnitDepth = NULL, cp.HSCode = NULL, cp.ProductDiscountPercentage = NULL, cp.ProductDiscountEndDate = NULL
  WHERE cp.CustomerID = CustomerID AND cp.ProductID = ProductID;
  SET RETURN_VALUE = (SELECT COUNT(*) FROM Customers_Products cp WHERE cp.CustomerID = CustomerID AND cp.ProductID = ProductID);
END //

CREATE PROCEDURE DeleteCustomerFromProduct(IN CustomerID INT, IN ProductID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE t FROM CustomerProductTranslations t JOIN CustomerProductImages ci ON ci.ProductImageID = t.ObjectID
  WHERE t.ObjectType = 'ProductImages' AND ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
  DELETE ci FROM CustomerProductImages ci WHERE ci.CustomerID = CustomerID AND ci.ProductID = ProductID;
  DELETE t FROM CustomerProductTranslations t WHERE t.ObjectType = 'Products' AND t.ObjectID = ProductID AND t.CustomerID = CustomerID;
  DELETE f FROM CustomerProductFixedLogos f WHERE f.CustomerID = CustomerID AND f.ProductID = ProductID;
  DELETE cp FROM Customers_Products cp WHERE cp.CustomerID = CustomerID AND cp.ProductID = ProductID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE UpdateCustomersProductInfo(IN BasicProductInfoTableParameter LONGTEXT, IN CustomerProductTranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS BasicProductInfo;
  CREATE TEMPORARY TABLE BasicProductInfo AS
  SELECT j.CustomerID, j.ProductID, j.UnitHeight, j.UnitWidth, j.UnitDepth, j.HSCode, j.Action, j.ProductDiscountPercentage,
    COALESCE(STR_TO_DATE(j.ProductDiscountEndDate, '%m/%d/%Y %H:%i:%s'), STR_TO_DATE(j.ProductDiscountEndDate, '%Y-%m-%dT%H:%i:%s')) AS ProductDiscountEndDate
  FROM JSON_TABLE(IFNULL(BasicProductInfoTableParameter, '[]'), '$[*]' COLUMNS(CustomerID INT PATH '$.CustomerID', ProductID INT PATH '$.ProductID',
    UnitHeight DOUBLE PATH '$.UnitHeight', UnitWidth DOUBLE PATH '$.UnitWidth', UnitDepth DOUBLE PATH '$.UnitDepth', HSCode VARCHAR(50) PATH '$.HSCode',
    Action VARCHAR(20) PATH '$.Action', ProductDiscountPercentage INT PATH '$.ProductDiscountPercentage',
    ProductDiscountEndDate VARCHAR(50) PATH '$.ProductDiscountEndDate')) j;

  INSERT INTO Customers_Products (CustomerID, ProductID, UnitHeight, UnitWidth, UnitDepth, HSCode, ProductDiscountPercentage, ProductDiscountEndDate)
  SELECT b.CustomerID, b.ProductID, b.UnitHeight, b.UnitWidth, b.UnitDepth, b.HSCode, b.ProductDiscountPercentage, b.ProductDiscountEndDate
  FROM BasicProductInfo b WHERE IFNULL(b.Action, '') <> 'delete'
  ON DUPLICATE KEY UPDATE UnitHeight = VALUES(UnitHeight), UnitWidth = VALUES(UnitWidth), UnitDepth = VALUES(UnitDepth), HSCode = VALUES(HSCode),
    ProductDiscountPercentage = VALUES(ProductDiscountPercentage), ProductDiscountEndDate = VALUES(ProductDiscountEndDate);

  DROP TEMPORARY TABLE IF EXISTS ProductInfoTranslations;
  CREATE TEMPORARY TABLE ProductInfoTranslations AS
  SELECT j.TranslationID, IFNULL(j.LanguageID, l.LanguageID) AS LanguageID, j.PropertyName, j.PropertyValue, j.Action
  FROM JSON_TABLE(IFNULL(CustomerProductTranslationsTableParameter, '[]'), '$[*]' COLUMNS(TranslationID INT PATH '$.TranslationID', LanguageID INT PATH '$.LanguageID',
    LanguageCode VARCHAR(10) PATH '$.LanguageCode', PropertyName VARCHAR(50) PATH '$.PropertyName', PropertyValue LONGTEXT PATH '$.PropertyValue',
    Action VARCHAR(20) PATH '$.Action')) j
  LEFT JOIN Languages l ON l.Code = j.LanguageCode;

  DELETE t FROM CustomerProductTranslations t JOIN ProductInfoTranslations x ON x.TranslationID = t.TranslationID WHERE x.Action = 'delete';
  UPDATE CustomerProductTranslations t JOIN ProductInfoTranslations x ON x.TranslationID = t.TranslationID
  SET t.PropertyValue = x.PropertyValue WHERE x.Action <> 'delete';
  DELETE t FROM CustomerProductTranslations t
  JOIN BasicProductInfo b ON b.CustomerID = t.CustomerID AND b.ProductID = t.ObjectID
  JOIN ProductInfoTranslations x ON x.TranslationID IS NULL AND x.LanguageID = t.LanguageID AND x.PropertyName = t.PropertyName
  WHERE t.ObjectType = 'Products' AND IFNULL(b.Action, '') <> 'delete';
  INSERT INTO CustomerProductTranslations (CustomerID, LanguageID, ObjectID, ObjectType, PropertyName, PropertyValue)
  SELECT b.CustomerID, x.LanguageID, b.ProductID, 'Products', x.PropertyName, x.PropertyValue
  FROM ProductInfoTranslations x CROSS JOIN BasicProductInfo b
  WHERE x.TranslationID IS NULL AND IFNULL(x.Action, '') <> 'delete' AND x.PropertyValue IS NOT NULL AND IFNULL(b.Action, '') <> 'delete';

  DROP TEMPORARY TABLE BasicProductInfo;
  DROP TEMPORARY TABLE ProductInfoTranslations;
  SET RETURN_VALUE = 1;
END //

CREATE PROCEDURE GetProducts(IN ProductID INT, IN Admin BOOLEAN, IN Deleted BOOLEAN, IN Invisible BOOLEAN, IN LanguageCode VARCHAR(10), IN CurrencyID INT,
  IN CustomerID INT, IN UserID INT, IN FilterBatchProducts BOOLEAN, IN IsWebshop BOOLEAN, IN OrderByName BOOLEAN, IN SalesPrices BOOLEAN,
  IN LoggedInCustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCurrencyID INT DEFAULT IFNULL(CurrencyID, (SELECT MIN(c.CurrencyID) FROM Currencies c WHERE c.IsDefault = 1));
  DECLARE vTreatWeeksAsDays BOOLEAN DEFAULT IFNULL((SELECT cu.TreatDeliveryWeeksAsDaysForISPs FROM Customers cu WHERE cu.CustomerID = CustomerID), 0);
  DECLARE vIsEditable BOOLEAN DEFAULT IFNULL((SELECT p.CustomerID IS NULL OR p.CustomerID = IFNULL(LoggedInCustomerID, CustomerID) FROM Products p WHERE p.ProductID = ProductID), 0);
  -- unread: SalesPrices (the C# picks what it shows for sales prices out of the same sets)

  DROP TEMPORARY TABLE IF EXISTS ProductSet;
  CREATE TEMPORARY TABLE ProductSet AS
  SELECT p.ProductID FROM Products p
  WHERE (ProductID IS NULL OR p.ProductID = ProductID)
    AND (IFNULL(FilterBatchProducts, 0) = 0 OR p.ProductBatchID IS NULL
         OR p.ProductID = (SELECT MIN(b.ProductID) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID AND b.isDeleted = 0))
    AND ProductVisibleToUser(p.ProductID, CustomerID, UserID, IsWebshop)
    AND (IFNULL(Admin, 0) = 1 OR IFNULL(Deleted, 0) = 1 OR p.isDeleted = 0)
    AND (IFNULL(Admin, 0) = 1 OR IFNULL(Invisible, 0) = 1 OR IFNULL(p.VisibleDate <= NOW(), 1));

  SELECT p.ProductID, p.SupplierID, s.Name AS SupplierName, s.QualityLevel AS SupplierQualityLevel, p.ProductGroupID, g.Name AS ProductGroupName,
    p.ProductIdManual, p.OriginalProductID, p.ParentProductID, pp.ProductIdManual AS ParentProductIdManual, p.StockParentProductID,
    sp.ProductIdManual AS StockParentProductIdManual, sp.DiscontinuedDate AS StockParentProductDiscontinuedDate,
    p.ProductionProductID, prp.ProductIdManual AS ProductionProductIdManual, p.ProductBatchID, p.UndersupplierID, p.UndersupplierProductID,
    p.VisibleOnEvraFen, p.MinimumOrder, p.MinimumProductionOrder, p.DeliveryWeeksFrom, p.DeliveryWeeksTo, IFNULL(p.ImageName, '') AS ImageName, p.LinkToVideo,
    p.PiecesPerUnit, p.FixedUnits, p.UnitWeight, IFNULL(cp.UnitHeight, p.UnitHeight) AS UnitHeight, IFNULL(cp.UnitWidth, p.UnitWidth) AS UnitWidth,
    IFNULL(cp.UnitDepth, p.UnitDepth) AS UnitDepth, p.UnitDiameter, p.UnitsPerCarton, p.CartonWeight, p.CartonHeight, p.CartonWidth, p.CartonDepth, p.UnitsOnPallet,
    c.CurrencyID AS RequestedCurrencyID, c.CurrencyID AS RequestedPrintPricesCurrencyID, c.Code AS CurrencyCode, c.Symbol AS CurrencySymbol,
    p.VisibleDate, p.DiscontinuedDate, p.UpdateReminderDate, p.AllowOrderSketch, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, p.SketchPrice) AS SketchPrice,
    CAST(cp.IsLogoDisabled AS SIGNED) AS isLogoDisabled, CAST(cp.IsSampleWithoutLogoDisabled AS SIGNED) AS isSampleWithoutLogoDisabled,
    CAST(cp.IsSampleWithLogoDisabled AS SIGNED) AS isSampleWithLogoDisabled,
    p.AllowOrderSampleWithoutLogo, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, p.SampleWithoutLogoPrice) AS SampleWithoutLogoPrice,
    p.SampleWithoutLogoDeliveryDays, p.AllowOrderSampleWithLogo, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, p.SampleWithLogoPrice) AS SampleWithLogoPrice,
    p.SampleWithLogoDeliveryDays, ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, p.InspectionFee) AS InspectionFee, p.isInternalStockProduct, p.StockBalance,
    p.StockBalanceAlert, p.OnStockFromDate, ns.Date AS NextShipmentDate, ns.Value AS NextShipmentStockBalance, p.ProductNewEndDate,
    p.ProductFeaturedEndDate, p.ProductHotDealEndDate,
    IF(cp.ProductDiscountPercentage IS NULL, p.ProductDiscountEndDate, cp.ProductDiscountEndDate) AS ProductDiscountEndDate,
    IFNULL(cp.ProductDiscountPercentage, p.ProductDiscountPercentage) AS ProductDiscountPercentage,
    p.ChristmasGiftEndDate, p.ExpressDeliveryEndDate, p.NewsEndDate, p.SpecialOffersEndDate, p.isIndexedBySearchEngines, p.ProductUnitID,
    ProductText(p.ProductUnitID, 'ProductUnits', LanguageCode, 'ProductUnitName', NULL) AS ProductUnitName, p.CreationDate,
    p.CreatedByUserID, cu.Name AS CreatedByUserName, p.CustomerID AS CreatedByCustomerID, p.LastUpdateDate,
    p.LastUpdatedByUserID, lu.Name AS LastUpdatedByUserName,
    CAST(IFNULL((SELECT SUM(l.Quantity) FROM ProductLikes l WHERE l.ProductID = p.ProductID), 0) AS SIGNED) AS TotalLikedQuantity,
    (SELECT COUNT(*) FROM ProductLikes l WHERE l.ProductID = p.ProductID) AS TotalNumberOfLikes,
    (SELECT CAST(AVG(r.`Rank`) AS DOUBLE) FROM ProductReviews r WHERE r.ProductID = p.ProductID) AS AverageProductReviewRank,
    (SELECT CAST(AVG(r.`Rank`) AS DOUBLE) FROM SupplierReviews r WHERE r.SupplierID = p.SupplierID AND r.IsDeleted = 0) AS AverageSupplierReviewRank, p.isDeleted, p.DisablePrices, p.isImported AS isProductImported, p.isExpressOrderEnabled, p.isTransportationFree,
    p.DisableTransportationCostCalculation, p.isTransportationHandlingCostFree, p.TransportationOriginCountryCode,
    IFNULL(ProductText(co.CountryID, 'Countries', LanguageCode, 'CountryName', NULL), co.Name) AS TransportationOriginCountryName, p.isVolumeItem,
    prl.ProductionLineID AS PriorityProductProductionLineID, prl.ProductionDate AS PriorityProductProductionDate, prl.DeliveryDate AS PriorityProductDeliveryDate,
    lpl.ProductionLineID AS LockedProductProductionLineID, lpl.ProductionDate AS LockedProductProductionDate, lpl.DeliveryDate AS LockedProductDeliveryDate,
    ProductVATToInclude(CustomerID) AS VATPercentage, dl.LogoTypeID AS DefaultLogoTypeID, dl.LogoPositionID AS DefaultLogoPositionID,
    dl.LogoMaxAreaID AS DefaultLogoMaxAreaID, p.isMarketingProduct, IFNULL(cp.HSCode, p.HSCode) AS HSCode, p.WarehouseID,
    p.SupplierFamilyCode, p.SupplierProductBrand, p.SupplierIntraCode, p.CountryOfOrigin, p.DisablePriceDropNotification,
    vIsEditable AS IsEditable, p.BarCode, (SELECT COUNT(*) FROM Products i WHERE i.StockParentProductID = p.ProductID AND i.isInternalStockProduct = 1 AND i.isDeleted = 0) AS ISPCount,
    (SELECT MIN(i.ProductID) FROM Products i WHERE i.StockParentProductID = p.ProductID AND i.isInternalStockProduct = 1 AND i.isDeleted = 0) AS ISPProductID,
    IFNULL(p.SupplierID, 0) AS OpenbookBasedSupplierID, IFNULL(p.MRP, 0) AS MRP, IFNULL(p.BrandId, 0) AS Brand,
    pp.StockBalance AS ParentStockBalance, pp.OnStockFromDate AS ParentOnStockFromDate,
    sp.StockBalance AS StockParentStockBalance, sp.OnStockFromDate AS StockParentOnStockFromDate, vTreatWeeksAsDays AS TreatDeliveryWeeksAsDaysForISPs
  FROM ProductSet ps
  JOIN Products p ON p.ProductID = ps.ProductID
  LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
  LEFT JOIN Currencies c ON c.CurrencyID = IFNULL(vCurrencyID, p.CurrencyID)
  LEFT JOIN Customers_Products cp ON cp.ProductID = p.ProductID AND cp.CustomerID = CustomerID
  LEFT JOIN Products pp ON pp.ProductID = p.ParentProductID
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  LEFT JOIN Products prp ON prp.ProductID = p.ProductionProductID
  LEFT JOIN ProductGroups g ON g.ProductGroupID = p.ProductGroupID
  LEFT JOIN ProductFutureStocks ns ON ns.FutureStockID = (SELECT MIN(f.FutureStockID) FROM ProductFutureStocks f WHERE f.ProductID = p.ProductID
    AND f.Date = (SELECT MIN(f2.Date) FROM ProductFutureStocks f2 WHERE f2.ProductID = p.ProductID AND f2.Date >= CURDATE()))
  LEFT JOIN Users cu ON cu.UserID = p.CreatedByUserID
  LEFT JOIN Users lu ON lu.UserID = p.LastUpdatedByUserID
  LEFT JOIN Countries co ON co.Alpha2Code = p.TransportationOriginCountryCode
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  LEFT JOIN ProductionLines lpl ON lpl.ProductionLineID = (SELECT MIN(pl.ProductionLineID) FROM ProductionLines pl WHERE pl.ProductID = p.ProductID AND pl.isLocked = 1 AND pl.isDeleted = 0)
  LEFT JOIN ProductPrintPrices dl ON dl.ProductPrintPriceID = (SELECT MIN(ppp.ProductPrintPriceID) FROM ProductPrintPrices ppp
    JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID WHERE pr.ProductID = p.ProductID AND ppp.IsDefault = 1)
  ORDER BY CASE WHEN OrderByName = 1 THEN ProductText(p.ProductID, 'Products', LanguageCode, 'ProductName', NULL) END, p.ProductID;

  SELECT pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, pr.Price, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price))) AS Price,
    pr.isFixedPrice, pr.ProductPricePosition
  FROM ProductPrices pr JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT ps.ProductID FROM ProductSet ps)
     OR pr.ProductID IN (SELECT p.ParentProductID FROM Products p JOIN ProductSet ps ON ps.ProductID = p.ProductID)
  ORDER BY pr.ProductID, pr.MinimumQuantity;

  SELECT pr.ProductID, ppp.ProductPrintPriceID, ppp.ProductPriceID, ppp.LogoTypeID, lt.Code AS LogoTypeCode,
    IFNULL(ProductText(ppp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeName', NULL), lt.Code) AS LogoTypeName, ppp.LogoPositionID,
    ProductText(ppp.LogoPositionID, 'LogoPositions', LanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription, ppp.NumberOfColors,
    ppp.IsFullColourPrint, ppp.LogoMaxAreaID, ma.Description AS LogoMaxAreaDescription, ppp.isFixedLogo, ppp.IsDefault AS isDefault,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, ppp.Price, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price))) AS Price,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, ppp.ScreenChargesCost, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ScreenChargesCost))) AS ScreenChargesCost,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, ppp.SetupCost, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.SetupCost))) AS SetupCost,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, ppp.HandlingCost, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.HandlingCost))) AS HandlingCost,
    ppp.HandlingCostType, ht.ProductAdditionalCostTypeID AS HandlingCostTypeID,
    ppp.HandlingCostType AS HandlingCostTypeCode,
    ProductText(ht.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS HandlingCostTypeName,
    ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, IF(Admin, ppp.ToolCost, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.ToolCost))) AS ToolCost, ppp.SupplierPrintTechniqueID
  FROM ProductPrintPrices ppp
  JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID
  JOIN Products p ON p.ProductID = pr.ProductID
  JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  LEFT JOIN ProductAdditionalCostTypes ht ON ht.Code = ppp.HandlingCostType;

  SELECT pr.ProductID, ppp.ProductPriceID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductPrintPrices ppp ON ppp.ProductPrintPriceID = t.ObjectID AND t.ObjectType = 'ProductPrintPrices'
  JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID
  JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  JOIN Languages l ON l.LanguageID = t.LanguageID;

  SELECT pr.ProductID, f.ProductPriceID, f.ProductPriceSupplierProfitID, f.CustomerID, cu.Name AS CustomerName, f.SupplierProfitPercentage
  FROM ProductPriceSupplierProfits f JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN Customers cu ON cu.CustomerID = f.CustomerID;

  SELECT pr.ProductID, f.ProductPriceID, f.ProductPriceEvraFenCommissionID, f.CustomerID, cu.Name AS CustomerName, f.EvraFenCommissionPercentage
  FROM ProductPriceEvraFenCommissions f JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN Customers cu ON cu.CustomerID = f.CustomerID;

  SELECT pr.ProductID, f.ProductPriceID, f.ProductPriceCustomerFeeID, f.CustomerID, cu.Name AS CustomerName, f.CustomerFeePercentage
  FROM ProductPriceCustomerFees f
  JOIN ProductPrices pr ON pr.ProductPriceID = f.ProductPriceID
  JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN Customers cu ON cu.CustomerID = f.CustomerID;

  SELECT i.ProductImageID, i.ProductID, i.ImageName, i.LargeImageName, i.Position, i.LogoPositionID, i.ProductColorID, i.ShowInProductDetails
  FROM ProductImages i JOIN ProductSet ps ON ps.ProductID = i.ProductID ORDER BY i.Position;

  SELECT i.ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductImages i ON i.ProductImageID = t.ObjectID AND t.ObjectType = 'ProductImages'
  JOIN ProductSet ps ON ps.ProductID = i.ProductID
  JOIN Languages l ON l.LanguageID = t.LanguageID;

  SELECT i.ProductImageID, i.ProductID, i.ImageName, i.LargeImageName, i.Position, i.LogoPositionID, i.ProductColorID, i.ShowInProductDetails,
    CAST(1 AS SIGNED) AS isCustomerImage
  FROM CustomerProductImages i JOIN ProductSet ps ON ps.ProductID = i.ProductID
  WHERE i.CustomerID = CustomerID ORDER BY i.Position;

  SELECT i.ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM CustomerProductTranslations t
  JOIN CustomerProductImages i ON i.ProductImageID = t.ObjectID AND t.ObjectType = 'ProductImages'
  JOIN ProductSet ps ON ps.ProductID = i.ProductID
  JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE i.CustomerID = CustomerID;

  SELECT ppz.ProductID, ppz.ProductSizeID, ppz.MOQ, ProductText(ppz.ProductSizeID, 'ProductSizes', LanguageCode, 'ProductSizeName', NULL) AS ProductSizeName
  FROM Products_ProductSizes ppz JOIN ProductSet ps ON ps.ProductID = ppz.ProductID;

  SELECT ppc.ProductID, ppc.ProductColorID, pc.ColorCode, ppc.MOQ, ProductText(ppc.ProductColorID, 'ProductColors', LanguageCode, 'ProductColorName', NULL) AS ProductColorName,
    pc.SupplierID, s.Name AS SupplierName, pc.ParentColorID
  FROM Products_ProductColors ppc JOIN ProductSet ps ON ps.ProductID = ppc.ProductID
  JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID LEFT JOIN Suppliers s ON s.SupplierID = pc.SupplierID;

  SELECT DISTINCT ppo.ProductID, o.ProductPropertyID, ProductText(o.ProductPropertyID, 'ProductProperties', LanguageCode, 'PropertyName', NULL) AS ProductPropertyName
  FROM Products_ProductOptions ppo JOIN ProductSet ps ON ps.ProductID = ppo.ProductID
  JOIN ProductOptions o ON o.ProductOptionID = ppo.ProductOptionID;

  SELECT ppo.ProductID, ppo.ProductOptionID, o.ProductPropertyID, ppo.MOQ, ppo.isDefault,
    ProductText(ppo.ProductOptionID, 'ProductOptions', LanguageCode, 'ProductOptionName', NULL) AS ProductOptionName
  FROM Products_ProductOptions ppo JOIN ProductSet ps ON ps.ProductID = ppo.ProductID
  JOIN ProductOptions o ON o.ProductOptionID = ppo.ProductOptionID;

  SELECT cp.ProductID, cu.CustomerID, cu.Name AS CustomerName, cp.isApproved, cp.IsPublished AS IsOriginalProductPublished, cu.ImageName, cu.DomainName
  FROM Customers_Products cp JOIN ProductSet ps ON ps.ProductID = cp.ProductID JOIN Customers cu ON cu.CustomerID = cp.CustomerID;

  SELECT pc.ProductID, c.CategoryID, ProductText(c.CategoryID, 'Categories', LanguageCode, 'CategoryName', NULL) AS CategoryName,
    ProductText(c.ParentID, 'Categories', LanguageCode, 'CategoryName', NULL) AS SubCategoryName, c.CustomerID, cu.Name AS CustomerName
  FROM Products_Categories pc JOIN ProductSet ps ON ps.ProductID = pc.ProductID
  JOIN Categories c ON c.CategoryID = pc.CategoryID LEFT JOIN Customers cu ON cu.CustomerID = c.CustomerID
  WHERE pc.CustomerID = 0 OR pc.CustomerID = CustomerID;

  SELECT ac.ProductID, ac.ProductAdditionalCostID, ConvertAmount(CustomerID, ac.CurrencyID, vCurrencyID, ac.Price) AS Price, vCurrencyID AS CurrencyID,
    ProductText(ac.ProductAdditionalCostID, 'ProductAdditionalCosts', LanguageCode, 'AdditionalCostName', NULL) AS ProductAdditionalCostName,
    ac.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
    ProductText(ac.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS ProductAdditionalCostTypeName, ac.isOptional
  FROM Products_ProductAdditionalCosts ac JOIN ProductSet ps ON ps.ProductID = ac.ProductID
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = ac.ProductAdditionalCostTypeID;

  SELECT ac.ProductID, ac.ProductAdditionalCostID, pr.MinimumQuantity, pr.MaximumQuantity,
    ConvertAmount(CustomerID, ac.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ac.Price)) AS CostPriceWithFees
  FROM Products_ProductAdditionalCosts ac JOIN ProductSet ps ON ps.ProductID = ac.ProductID JOIN Products p ON p.ProductID = ac.ProductID
  JOIN ProductPrices pr ON pr.ProductID = IFNULL(p.ParentProductID, p.ProductID);

  SELECT aco.ProductID, o.ProductAdditionalCostID, aco.ProductAdditionalCostOptionID, ConvertAmount(CustomerID, ac.CurrencyID, vCurrencyID, aco.Price) AS Price,
    ProductText(aco.ProductAdditionalCostOptionID, 'ProductAdditionalCostOptions', LanguageCode, 'AdditionalCostOptionName', NULL) AS ProductAdditionalCostOptionName
  FROM Products_ProductAdditionalCostOptions aco JOIN ProductSet ps ON ps.ProductID = aco.ProductID
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductAdditionalCostID = o.ProductAdditionalCostID AND ac.ProductID = aco.ProductID;

  SELECT aco.ProductID, o.ProductAdditionalCostID, aco.ProductAdditionalCostOptionID, pr.MinimumQuantity, pr.MaximumQuantity,
    ConvertAmount(CustomerID, ac.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, aco.Price)) AS CostOptionPriceWithFees
  FROM Products_ProductAdditionalCostOptions aco JOIN ProductSet ps ON ps.ProductID = aco.ProductID
  JOIN ProductAdditionalCostOptions o ON o.ProductAdditionalCostOptionID = aco.ProductAdditionalCostOptionID
  JOIN Products_ProductAdditionalCosts ac ON ac.ProductAdditionalCostID = o.ProductAdditionalCostID AND ac.ProductID = aco.ProductID
  JOIN Products p ON p.ProductID = aco.ProductID JOIN ProductPrices pr ON pr.ProductID = IFNULL(p.ParentProductID, p.ProductID);

  SELECT gc.ProductID, gc.ProductGovernmentalCostID, ConvertAmount(CustomerID, gc.CurrencyID, vCurrencyID, gc.Price) AS Price, vCurrencyID AS CurrencyID,
    ProductText(gc.ProductGovernmentalCostID, 'ProductGovernmentalCosts', LanguageCode, 'GovernmentalCostName', NULL) AS ProductGovernmentalCostName,
    gc.ProductAdditionalCostTypeID, IFNULL(t.Code, '') AS ProductAdditionalCostTypeCode,
    ProductText(gc.ProductAdditionalCostTypeID, 'ProductAdditionalCostTypes', LanguageCode, 'ProductAdditionalCostTypeName', NULL) AS ProductAdditionalCostTypeName,
    gc.isOptional, co.Name AS CountryName, co.Alpha2Code AS CountryAlpha2Code, co.Alpha3Code AS CountryAlpha3Code
  FROM Products_ProductGovernmentalCosts gc JOIN ProductSet ps ON ps.ProductID = gc.ProductID
  JOIN ProductGovernmentalCosts g ON g.ProductGovernmentalCostID = gc.ProductGovernmentalCostID
  LEFT JOIN Countries co ON co.Alpha2Code = g.Country
  LEFT JOIN ProductAdditionalCostTypes t ON t.ProductAdditionalCostTypeID = gc.ProductAdditionalCostTypeID;

  SELECT pr.ProductID, ppp.LogoPositionID, MAX(ma.Width) AS LogoWidth, MAX(ma.Height) AS LogoHeight, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault,
    ProductText(ppp.LogoPositionID, 'LogoPositions', LanguageCode, 'LogoPositionDescription', NULL) AS LogoPositionDescription
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE ppp.LogoPositionID IS NOT NULL GROUP BY pr.ProductID, ppp.LogoPositionID;

  SELECT pr.ProductID, ppp.LogoMaxAreaID, MAX(ma.Width) AS Width, MAX(ma.Height) AS Height, MAX(ma.Surface) AS Surface,
    MAX(ma.Diameter) AS Diameter, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault, MAX(ma.Description) AS LogoMaxAreaDescription
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN LogoMaxAreas ma ON ma.LogoMaxAreaID = ppp.LogoMaxAreaID
  WHERE ppp.LogoMaxAreaID IS NOT NULL GROUP BY pr.ProductID, ppp.LogoMaxAreaID;

  SELECT pr.ProductID, ppp.LogoTypeID, IFNULL(ProductText(ppp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeName', NULL), MAX(lt.Code)) AS LogoTypeName,
    ProductText(ppp.LogoTypeID, 'LogoTypes', LanguageCode, 'LogoTypeDescription', NULL) AS LogoTypeDescription, CAST(MAX(ppp.IsDefault) AS SIGNED) AS isDefault
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN ProductSet ps ON ps.ProductID = pr.ProductID
  LEFT JOIN LogoTypes lt ON lt.LogoTypeID = ppp.LogoTypeID GROUP BY pr.ProductID, ppp.LogoTypeID;

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN ProductSet ps ON ps.ProductID = t.ObjectID JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Products' AND (LanguageCode IS NULL OR l.Code = LanguageCode);

  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM CustomerProductTranslations t JOIN ProductSet ps ON ps.ProductID = t.ObjectID JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Products' AND t.CustomerID = CustomerID AND (LanguageCode IS NULL OR l.Code = LanguageCode);

  SELECT fs.ProductID, fs.FutureStockID, fs.Value, fs.Date
  FROM ProductFutureStocks fs
  WHERE fs.ProductID IN (SELECT ps.ProductID FROM ProductSet ps)
     OR fs.ProductID IN (SELECT IFNULL(p.ParentProductID, p.StockParentProductID) FROM Products p JOIN ProductSet ps ON ps.ProductID = p.ProductID)
  ORDER BY fs.Date;

  SELECT fs.ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductFutureStocks fs ON fs.FutureStockID = t.ObjectID AND t.ObjectType = 'ProductFutureStocks'
  JOIN ProductSet ps ON ps.ProductID = fs.ProductID
  JOIN Languages l ON l.LanguageID = t.LanguageID;

  SELECT f.ProductID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM CustomerProductFixedLogos f JOIN ProductSet ps ON ps.ProductID = f.ProductID
  WHERE f.CustomerID = CustomerID;

  SELECT ppr.ProductID, ppr.ProductRoleID, r.Name AS ProductRoleName, r.CustomerID, cu.Name AS CustomerName
  FROM Products_ProductRoles ppr JOIN ProductSet ps ON ps.ProductID = ppr.ProductID
  JOIN ProductRoles r ON r.ProductRoleID = ppr.ProductRoleID LEFT JOIN Customers cu ON cu.CustomerID = r.CustomerID;

  SELECT ppt.ProductID, g.ProductTagsGroupID, ProductText(g.ProductTagsGroupID, 'ProductTagsGroups', LanguageCode, 'ProductTagsGroupName', NULL) AS ProductTagsGroupName,
    ppt.ProductTagID, ProductText(ppt.ProductTagID, 'ProductTags', LanguageCode, 'ProductTagName', NULL) AS ProductTagName, g.CustomerID, cu.Name AS CustomerName
  FROM Products_ProductTags ppt JOIN ProductSet ps ON ps.ProductID = ppt.ProductID
  JOIN ProductTags t ON t.ProductTagID = ppt.ProductTagID JOIN ProductTagsGroups g ON g.ProductTagsGroupID = t.ProductTagsGroupID
  LEFT JOIN Customers cu ON cu.CustomerID = g.CustomerID;

  SELECT d.ProductID, d.ProductDownloadID, d.URL FROM ProductDownloads d JOIN ProductSet ps ON ps.ProductID = d.ProductID;

  SELECT d.ProductID, t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t
  JOIN ProductDownloads d ON d.ProductDownloadID = t.ObjectID AND t.ObjectType = 'ProductDownloads'
  JOIN ProductSet ps ON ps.ProductID = d.ProductID
  JOIN Languages l ON l.LanguageID = t.LanguageID;

  DROP TEMPORARY TABLE IF EXISTS BatchProducts;
  CREATE TEMPORARY TABLE BatchProducts AS
  SELECT b.ProductID, b.SupplierID, b.ProductIdManual, IFNULL(b.ImageName, '') AS ImageName, b.StockBalance
  FROM Products b JOIN Products p ON p.ProductBatchID = b.ProductBatchID JOIN ProductSet ps ON ps.ProductID = p.ProductID
  WHERE b.ProductID <> p.ProductID AND b.isDeleted = 0;

  SELECT bp.ProductID, bp.ProductIdManual, bp.SupplierID, bp.ImageName, ppc.ProductColorID, ppc.MOQ,
    ProductText(ppc.ProductColorID, 'ProductColors', LanguageCode, 'ProductColorName', NULL) AS ColorName, pc.ColorCode, bp.StockBalance AS TotalStockBalance, pc.ParentColorID
  FROM BatchProducts bp JOIN Products_ProductColors ppc ON ppc.ProductID = bp.ProductID JOIN ProductColors pc ON pc.ProductColorID = ppc.ProductColorID;

  SELECT ppc.ProductColorID, fs.ProductID, fs.FutureStockID, fs.Value, fs.Date, ProductText(fs.FutureStockID, 'ProductFutureStocks', LanguageCode, 'FutureStockName', NULL) AS FutureStockName
  FROM BatchProducts bp JOIN Products_ProductColors ppc ON ppc.ProductID = bp.ProductID JOIN ProductFutureStocks fs ON fs.ProductID = bp.ProductID;

  SELECT ppc.ProductColorID, bp.ProductID, bp.ProductIdManual, bp.SupplierID, bp.ImageName, ppz.ProductSizeID, ppz.MOQ, bp.StockBalance,
    ProductText(ppz.ProductSizeID, 'ProductSizes', LanguageCode, 'ProductSizeName', NULL) AS SizeName
  FROM BatchProducts bp JOIN Products_ProductColors ppc ON ppc.ProductID = bp.ProductID JOIN Products_ProductSizes ppz ON ppz.ProductID = bp.ProductID;

  SELECT bp.ProductID, bp.ProductIdManual, bp.SupplierID, bp.ImageName, ppz.ProductSizeID, ppz.MOQ, bp.StockBalance AS TotalStockBalance,
    ProductText(ppz.ProductSizeID, 'ProductSizes', LanguageCode, 'ProductSizeName', NULL) AS SizeName
  FROM BatchProducts bp JOIN Products_ProductSizes ppz ON ppz.ProductID = bp.ProductID;

  SELECT ppz.ProductSizeID, fs.ProductID, fs.FutureStockID, fs.Value, fs.Date, ProductText(fs.FutureStockID, 'ProductFutureStocks', LanguageCode, 'FutureStockName', NULL) AS FutureStockName
  FROM BatchProducts bp JOIN Products_ProductSizes ppz ON ppz.ProductID = bp.ProductID JOIN ProductFutureStocks fs ON fs.ProductID = bp.ProductID;

  SELECT i.ProductImageID, i.ProductID, bp.ProductIdManual, bp.SupplierID, i.ImageName, i.LargeImageName, i.Position, i.LogoPositionID, i.ProductColorID,
    i.ShowInProductDetails, ProductText(i.ProductImageID, 'ProductImages', LanguageCode, 'ImageAlternativeText', NULL) AS ImageAlternativeText
  FROM BatchProducts bp JOIN ProductImages i ON i.ProductID = bp.ProductID;

  DROP TEMPORARY TABLE BatchProducts;

  DROP TEMPORARY TABLE ProductSet;
END //

DELIMITER ;
