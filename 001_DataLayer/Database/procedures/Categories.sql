-- Procedures of the categories, the bulk category and product operations and the campaigns.
-- A category's name is its 'CategoryName' translation; products sit in categories per web shop
-- (Products_Categories.CustomerID, 0 on Link Platform). Table-valued parameters come as JSON.
DELIMITER //

CREATE FUNCTION CategoryTranslatedName(pCategoryID INT, pLanguageCode VARCHAR(10)) RETURNS VARCHAR(4000)
  RETURN (SELECT t.PropertyValue FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
          WHERE t.ObjectType = 'Categories' AND t.ObjectID = pCategoryID AND t.PropertyName = 'CategoryName'
            AND l.Code IN (IFNULL(pLanguageCode, 'en'), 'en')
          ORDER BY l.Code = IFNULL(pLanguageCode, 'en') DESC LIMIT 1) //

-- products of a category (pSubcategories: of its sub-categories) in one scope (web shop or 0),
-- pBatches: only the products that belong to a batch, else only those that don't
CREATE FUNCTION CategoryProductsCount(pCategoryID INT, pScope INT, pSubcategories BOOLEAN, pBatches BOOLEAN, pWithoutCustomerID INT) RETURNS INT
  RETURN (SELECT COUNT(DISTINCT pc.ProductID) FROM Products_Categories pc
          JOIN Categories c ON c.CategoryID = pc.CategoryID
          LEFT JOIN Customers_Categories cc ON cc.CustomerID = pScope AND cc.CategoryID = pc.CategoryID
          LEFT JOIN Products p ON p.ProductID = pc.ProductID
          WHERE pc.CustomerID = pScope
            AND (pc.CategoryID = pCategoryID AND (pBatches OR NOT pSubcategories)
                 OR pSubcategories AND IF(pScope = 0, c.ParentID, cc.ParentID) = pCategoryID)
            AND (p.ProductBatchID IS NOT NULL) = pBatches
            AND (pWithoutCustomerID IS NULL OR NOT EXISTS (SELECT 1 FROM Products_Categories w
                 WHERE w.ProductID = pc.ProductID AND w.CustomerID = pWithoutCustomerID))) //

-- fills tmpCategories with the categories GetCategories and FetchCategoriesWithPagination return
CREATE PROCEDURE FillCategoriesList(IN CategoryID INT, IN Deleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT,
  IN customerCreatedCategories BOOLEAN, IN ExistsOnWebshopCustomerID INT, IN ChildCustomerID INT, IN SupplierID INT,
  IN ProductsWithoutWebshop BOOLEAN, IN ProductsWithoutWebshopCustomerID INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vWebshop BOOLEAN DEFAULT CustomerID IS NOT NULL AND IFNULL(customerCreatedCategories, 0) = 0;
  DECLARE vScope INT DEFAULT IFNULL(CustomerID, 0);
  DECLARE vWithout INT DEFAULT IF(IFNULL(ProductsWithoutWebshop, 0) = 1, ProductsWithoutWebshopCustomerID, NULL);
  DROP TEMPORARY TABLE IF EXISTS tmpCategories;
  CREATE TEMPORARY TABLE tmpCategories AS
  SELECT c.CategoryID, CategoryTranslatedName(c.CategoryID, LanguageCode) AS CategoryName, c.ParentID,
         cc.ParentID AS WebShopParentID, c.CustomerID, c.ImageName, c.IconName,
         CategoryProductsCount(c.CategoryID, vScope, 0, 0, vWithout) AS ProductsMainCount,
         CategoryProductsCount(c.CategoryID, vScope, 1, 0, vWithout) AS ProductsSubcategoriesCount,
         CategoryProductsCount(c.CategoryID, vScope, 1, 1, vWithout) AS ProductsSubcategoriesBatchesCount,
         IF(ExistsOnWebshopCustomerID IS NULL, NULL, (SELECT COUNT(*) FROM Customers_Categories e
            WHERE e.CustomerID = ExistsOnWebshopCustomerID AND e.CategoryID = c.CategoryID)) AS ExistsOnCustomerWebshop,
         c.isDeleted, c.SupplierID, c.SupplierCategoryID,
         IF(vWebshop, cc.ParentID, c.ParentID) AS ActiveParentID
  FROM Categories c
  LEFT JOIN Customers_Categories cc ON cc.CustomerID = CustomerID AND cc.CategoryID = c.CategoryID
  WHERE (IFNULL(Deleted, 0) = 1 OR c.isDeleted = 0)
    AND (NOT vWebshop OR cc.CategoryID IS NOT NULL)
    AND (vWebshop OR IF(IFNULL(customerCreatedCategories, 0) = 1, IFNULL(c.CustomerID = CustomerID, c.CustomerID IS NOT NULL), c.CustomerID IS NULL))
    AND (ChildCustomerID IS NULL OR EXISTS (SELECT 1 FROM Customers_Categories ch WHERE ch.CustomerID = ChildCustomerID AND ch.CategoryID = c.CategoryID))
    AND (SupplierID IS NULL OR c.SupplierID = SupplierID)
    AND (CategoryID IS NULL OR c.CategoryID = CategoryID OR IF(vWebshop, cc.ParentID, c.ParentID) = CategoryID)
    -- a sub-category found by its name comes under its parent, the tree's root
    AND (Name IS NULL OR CategoryTranslatedName(c.CategoryID, LanguageCode) LIKE CONCAT('%', Name, '%')
         OR EXISTS (SELECT 1 FROM Categories s LEFT JOIN Customers_Categories sc ON sc.CustomerID = CustomerID AND sc.CategoryID = s.CategoryID
                    WHERE IF(vWebshop, sc.ParentID, s.ParentID) = c.CategoryID AND s.isDeleted = 0 AND CategoryTranslatedName(s.CategoryID, LanguageCode) LIKE CONCAT('%', Name, '%')))
  ORDER BY CategoryName, c.CategoryID;
  SET RETURN_VALUE = 0;
END //

-- the web shops holding the listed categories, then the categories' translations
CREATE PROCEDURE SelectCategoriesWebshopsAndTranslations(IN LanguageCode VARCHAR(10), OUT RETURN_VALUE INT)
BEGIN
  SELECT w.CategoryID, w.CustomerID, cu.Name, CategoryTranslatedName(w.ParentID, LanguageCode) AS ParentCategoryName
  FROM Customers_Categories w
  JOIN tmpCategories t ON t.CategoryID = w.CategoryID
  LEFT JOIN Customers cu ON cu.CustomerID = w.CustomerID
  ORDER BY w.CategoryID, w.CustomerID;
  SELECT tr.TranslationID, tr.LanguageID, l.Code AS LanguageCode, tr.ObjectID, tr.ObjectType, tr.PropertyName, tr.PropertyValue
  FROM Translations tr
  JOIN Languages l ON l.LanguageID = tr.LanguageID
  JOIN tmpCategories t ON t.CategoryID = tr.ObjectID
  WHERE tr.ObjectType = 'Categories'
  ORDER BY tr.ObjectID, tr.LanguageID, tr.PropertyName;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetCategories(IN CategoryID INT, IN Deleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT,
  IN customerCreatedCategories BOOLEAN, IN ExistsOnWebshopCustomerID INT, IN ChildCustomerID INT, IN SupplierID INT,
  IN ProductsWithoutWebshop BOOLEAN, IN ProductsWithoutWebshopCustomerID INT, IN FilterBatchProducts BOOLEAN,
  IN Translations BOOLEAN, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  -- unread: FilterBatchProducts (the batches' count always comes; the C# adds it when asked)
  -- unread: Translations (the translations also give the categories' names, so they always come; the C# attaches them when asked)
  CALL FillCategoriesList(CategoryID, Deleted, LanguageCode, CustomerID, customerCreatedCategories, ExistsOnWebshopCustomerID,
    ChildCustomerID, SupplierID, ProductsWithoutWebshop, ProductsWithoutWebshopCustomerID, Name, RETURN_VALUE);
  SELECT t.* FROM tmpCategories t ORDER BY t.CategoryName, t.CategoryID;
  CALL SelectCategoriesWebshopsAndTranslations(LanguageCode, RETURN_VALUE);
END //

CREATE PROCEDURE FetchCategoriesWithPagination(IN Deleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT,
  IN customerCreatedCategories BOOLEAN, IN ExistsOnWebshopCustomerID INT, IN ChildCustomerID INT, IN SupplierID INT,
  IN ProductsWithoutWebshop BOOLEAN, IN ProductsWithoutWebshopCustomerID INT, IN FilterBatchProducts BOOLEAN,
  IN Translations BOOLEAN, IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vTotal INT;
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 100);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 100);
  -- unread: FilterBatchProducts (the batches' count always comes; the C# adds it when asked)
  -- unread: Translations (the translations also give the categories' names, so they always come; the C# attaches them when asked)
  CALL FillCategoriesList(NULL, Deleted, LanguageCode, CustomerID, customerCreatedCategories, ExistsOnWebshopCustomerID,
    ChildCustomerID, SupplierID, ProductsWithoutWebshop, ProductsWithoutWebshopCustomerID, NULL, RETURN_VALUE);
  SET vTotal = (SELECT COUNT(*) FROM tmpCategories t WHERE t.ActiveParentID IS NULL);
  DROP TEMPORARY TABLE IF EXISTS tmpCategoriesPage;
  CREATE TEMPORARY TABLE tmpCategoriesPage AS
    SELECT t.CategoryID FROM tmpCategories t WHERE t.ActiveParentID IS NULL
    ORDER BY t.CategoryName, t.CategoryID LIMIT vSkip, vSize;
  DELETE t FROM tmpCategories t LEFT JOIN tmpCategoriesPage p ON p.CategoryID = IFNULL(t.ActiveParentID, t.CategoryID)
  WHERE p.CategoryID IS NULL;
  SELECT t.*, vTotal AS TotalItemsCount FROM tmpCategories t ORDER BY t.CategoryName, t.CategoryID;
  CALL SelectCategoriesWebshopsAndTranslations(LanguageCode, RETURN_VALUE);
END //

-- top-level categories a page at a time, with their sub-categories
CREATE PROCEDURE FillCategoriesPage(IN IncludeDeleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT, IN CategoryID INT,
  IN PageSize INT, IN PageIndex INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 20);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 20);
  DROP TEMPORARY TABLE IF EXISTS tmpCategoriesPage;
  CREATE TEMPORARY TABLE tmpCategoriesPage AS
    SELECT c.CategoryID, CategoryTranslatedName(c.CategoryID, LanguageCode) AS CategoryName FROM Categories c
    WHERE c.ParentID IS NULL AND (IFNULL(IncludeDeleted, 0) = 1 OR c.isDeleted = 0)
      AND (CustomerID IS NULL OR c.CustomerID = CustomerID) AND (CategoryID IS NULL OR c.CategoryID = CategoryID)
      AND (Name IS NULL OR CategoryTranslatedName(c.CategoryID, LanguageCode) LIKE CONCAT('%', Name, '%'));
  SET RETURN_VALUE = (SELECT COUNT(*) FROM tmpCategoriesPage);
  DROP TEMPORARY TABLE IF EXISTS tmpCategories;
  CREATE TEMPORARY TABLE tmpCategories AS
    SELECT p.CategoryID FROM tmpCategoriesPage p ORDER BY p.CategoryName, p.CategoryID LIMIT vSkip, vSize;
  DROP TEMPORARY TABLE IF EXISTS tmpCategoriesTop;
  CREATE TEMPORARY TABLE tmpCategoriesTop AS SELECT t.CategoryID FROM tmpCategories t;
  INSERT INTO tmpCategories (CategoryID)
    SELECT c.CategoryID FROM Categories c JOIN tmpCategoriesTop p ON p.CategoryID = c.ParentID
    WHERE (IFNULL(IncludeDeleted, 0) = 1 OR c.isDeleted = 0);
END //

CREATE PROCEDURE GetCategoriesWithPagination(IN IncludeDeleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT, IN CategoryID INT,
  IN PageSize INT, IN PageIndex INT, IN Name VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  DECLARE vTotal INT;
  CALL FillCategoriesPage(IncludeDeleted, LanguageCode, CustomerID, CategoryID, PageSize, PageIndex, Name, vTotal);
  SELECT c.CategoryID, c.ImageName, c.ParentID, c.IconName, c.isDeleted, vTotal AS TotalItemsCount, c.CustomerID
  FROM Categories c JOIN tmpCategories t ON t.CategoryID = c.CategoryID
  ORDER BY CategoryTranslatedName(c.CategoryID, LanguageCode), c.CategoryID;
  SELECT tr.TranslationID, tr.LanguageID, l.Code AS LanguageCode, tr.ObjectID, tr.ObjectType, tr.PropertyName, tr.PropertyValue
  FROM Translations tr
  JOIN Languages l ON l.LanguageID = tr.LanguageID
  JOIN tmpCategories t ON t.CategoryID = tr.ObjectID
  WHERE tr.ObjectType = 'Categories';
  SET RETURN_VALUE = 0;
END //

CREATE FUNCTION CategoryJson(pCategoryID INT, pLanguageCode VARCHAR(10), pTranslations BOOLEAN, pSubCategories LONGTEXT) RETURNS LONGTEXT
  RETURN (SELECT JSON_OBJECT('CategoryID', c.CategoryID, 'ParentID', c.ParentID, 'CustomerID', c.CustomerID,
      'Name', CategoryTranslatedName(c.CategoryID, pLanguageCode), 'ImageName', c.ImageName, 'IconName', c.IconName,
      'isDeleted', JSON_EXTRACT(IF(c.isDeleted, 'true', 'false'), '$'),
      'Translations', IF(IFNULL(pTranslations, 0) = 1, JSON_EXTRACT(IFNULL((SELECT JSON_ARRAYAGG(JSON_OBJECT(
          'TranslationID', tr.TranslationID, 'LanguageID', tr.LanguageID, 'LanguageCode', l.Code, 'ObjectID', tr.ObjectID,
          'ObjectType', tr.ObjectType, 'PropertyName', tr.PropertyName, 'PropertyValue', tr.PropertyValue))
        FROM Translations tr JOIN Languages l ON l.LanguageID = tr.LanguageID
        WHERE tr.ObjectType = 'Categories' AND tr.ObjectID = c.CategoryID), '[]'), '$'), NULL),
      'SubCategories', JSON_EXTRACT(IFNULL(pSubCategories, '[]'), '$'))
    FROM Categories c WHERE c.CategoryID = pCategoryID) //

CREATE PROCEDURE GetCategoriesWithPagination_JSON(IN IncludeDeleted BOOLEAN, IN LanguageCode VARCHAR(10), IN CustomerID INT, IN CategoryID INT,
  IN translations BOOLEAN, IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vTotal INT;
  CALL FillCategoriesPage(IncludeDeleted, LanguageCode, CustomerID, CategoryID, PageSize, PageIndex, NULL, vTotal);
  SELECT JSON_OBJECT('TotalItemsCount', vTotal + 0, 'PageIndex', IFNULL(PageIndex, 1), 'PageSize', IFNULL(PageSize, 20),
    'ItemsCollection', JSON_EXTRACT(IFNULL(JSON_ARRAYAGG(JSON_EXTRACT(CategoryJson(t.CategoryID, LanguageCode, translations,
      (SELECT JSON_ARRAYAGG(JSON_EXTRACT(CategoryJson(s.CategoryID, LanguageCode, translations, NULL), '$'))
       FROM Categories s WHERE s.ParentID = t.CategoryID AND (IFNULL(IncludeDeleted, 0) = 1 OR s.isDeleted = 0))), '$')), '[]'), '$'))
  FROM tmpCategoriesTop t;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetCategoriesForWebshop(IN LanguageCode VARCHAR(10), IN CustomerID INT, IN IsChildShop BOOLEAN, IN CampaignId INT,
  IN UserID INT, IN ProductTagIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CategoryID, CategoryTranslatedName(c.CategoryID, LanguageCode) AS CategoryName, c.ParentID,
         cc.ParentID AS WebShopParentID, c.IconName
  FROM Customers_Categories cc
  JOIN Categories c ON c.CategoryID = cc.CategoryID
  WHERE cc.CustomerID = CustomerID AND c.isDeleted = 0
  ORDER BY CategoryName, c.CategoryID;
  SELECT DISTINCT pc.ProductID, pc.CategoryID, cc.ParentID AS ParentCategoryID
  FROM Products_Categories pc
  JOIN Customers_Categories cc ON cc.CustomerID = pc.CustomerID AND cc.CategoryID = pc.CategoryID
  WHERE pc.CustomerID = CustomerID
    AND ProductVisibleToUser(pc.ProductID, CustomerID, UserID, 1)
    AND (IFNULL(IsChildShop, 0) = 0 OR EXISTS (SELECT 1 FROM Customers_Products cp JOIN Customers cu ON cu.CustomerID = CustomerID
         WHERE cp.ProductID = pc.ProductID AND cp.CustomerID IN (cu.CustomerID, cu.ParentCustomerID) AND cp.IsPublished = 1))
    AND (CampaignId IS NULL OR EXISTS (SELECT 1 FROM CampaignProducts cp WHERE cp.CampaignId = CampaignId AND cp.ProductId = pc.ProductID))
    AND (ProductTagIDs IS NULL OR EXISTS (SELECT 1 FROM Products_ProductTags pt
         JOIN JSON_TABLE(ProductTagIDs, '$[*]' COLUMNS(ProductTagID INT PATH '$.ProductTagID')) j ON j.ProductTagID = pt.ProductTagID
         WHERE pt.ProductID = pc.ProductID));
  SET RETURN_VALUE = 0;
END //

-- Translations come as JSON rows (TranslationID, LanguageID, LanguageCode, ObjectID, ObjectType, PropertyName, PropertyValue, ParentUID, Action)
CREATE PROCEDURE CreateCategory(IN CategoryTableParameter LONGTEXT, IN TranslationsTableParameter LONGTEXT, OUT CategoryID INT, OUT RETURN_VALUE INT)
BEGIN
  INSERT INTO Categories (ParentID, CustomerID, ImageName, IconName, SupplierID, SupplierCategoryID, isDeleted)
  SELECT j.ParentID, j.CustomerID, j.ImageName, j.IconName, j.SupplierID, j.SupplierCategoryID, IFNULL(j.isDeleted IN ('1', 'true'), 0)
  FROM JSON_TABLE(CategoryTableParameter, '$[*]' COLUMNS(ParentID INT PATH '$.ParentID', CustomerID INT PATH '$.CustomerID',
    ImageName VARCHAR(100) PATH '$.ImageName', IconName VARCHAR(100) PATH '$.IconName', SupplierID INT PATH '$.SupplierID',
    SupplierCategoryID VARCHAR(100) PATH '$.SupplierCategoryID', isDeleted VARCHAR(10) PATH '$.isDeleted')) j;
  SET CategoryID = LAST_INSERT_ID();
  CALL SaveTranslations('Categories', CategoryID, TranslationsTableParameter, NULL);
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateCategory(IN CategoryTableParameter LONGTEXT, IN TranslationsTableParameter LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCategoryID INT;
  SELECT j.CategoryID INTO vCategoryID
  FROM JSON_TABLE(CategoryTableParameter, '$[*]' COLUMNS(CategoryID INT PATH '$.CategoryID')) j LIMIT 1;
  UPDATE Categories c
  JOIN JSON_TABLE(CategoryTableParameter, '$[*]' COLUMNS(ParentID INT PATH '$.ParentID', CustomerID INT PATH '$.CustomerID',
    ImageName VARCHAR(100) PATH '$.ImageName', IconName VARCHAR(100) PATH '$.IconName', SupplierID INT PATH '$.SupplierID',
    SupplierCategoryID VARCHAR(100) PATH '$.SupplierCategoryID', isDeleted VARCHAR(10) PATH '$.isDeleted')) j
  SET c.ParentID = j.ParentID, c.CustomerID = j.CustomerID, c.ImageName = j.ImageName, c.IconName = j.IconName,
      c.SupplierID = j.SupplierID, c.SupplierCategoryID = j.SupplierCategoryID, c.isDeleted = IFNULL(j.isDeleted IN ('1', 'true'), c.isDeleted)
  WHERE c.CategoryID = vCategoryID;
  CALL SaveTranslations('Categories', vCategoryID, TranslationsTableParameter, NULL);
  SET RETURN_VALUE = 0;
END //

-- a category with sub-categories or products stays; Result says why
CREATE PROCEDURE DeleteCategory(IN CategoryID INT, OUT Result VARCHAR(200), OUT RETURN_VALUE INT)
BEGIN
  SET Result = NULL;
  IF NOT EXISTS (SELECT 1 FROM Categories c WHERE c.CategoryID = CategoryID AND c.isDeleted = 0) THEN
    SET Result = 'Category does not exist.';
  ELSEIF EXISTS (SELECT 1 FROM Categories c WHERE c.ParentID = CategoryID AND c.isDeleted = 0) THEN
    SET Result = 'Category has sub-categories and cannot be deleted.';
  ELSEIF EXISTS (SELECT 1 FROM Products_Categories pc WHERE pc.CategoryID = CategoryID) THEN
    SET Result = 'Category has products and cannot be deleted.';
  ELSE
    UPDATE Categories c SET c.isDeleted = 1 WHERE c.CategoryID = CategoryID;
    DELETE cc FROM Customers_Categories cc WHERE cc.CategoryID = CategoryID;
  END IF;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE AddCompanyCategory(IN CategoryID INT, IN CustomerID INT, IN ParentID INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Categories c WHERE c.CategoryID = CategoryID AND c.isDeleted = 0) THEN
    INSERT INTO Customers_Categories (CustomerID, CategoryID, ParentID) VALUES (CustomerID, CategoryID, ParentID)
      ON DUPLICATE KEY UPDATE ParentID = VALUES(ParentID);
    SET RETURN_VALUE = 1;
  ELSE
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE RemoveCompanyCategory(IN CategoryID INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE cc FROM Customers_Categories cc WHERE cc.CustomerID = CustomerID AND cc.CategoryID = CategoryID;
  SET RETURN_VALUE = IF(ROW_COUNT() > 0, 1, 0);
  DELETE pc FROM Products_Categories pc WHERE pc.CustomerID = CustomerID AND pc.CategoryID = CategoryID;
END //

CREATE PROCEDURE GetCategoryIDBySupplierCategoryID(IN SupplierID INT, IN SupplierCategoryID VARCHAR(100), OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = IFNULL((SELECT MIN(c.CategoryID) FROM Categories c
    WHERE c.SupplierID = SupplierID AND c.SupplierCategoryID = SupplierCategoryID), 0);
END //

-- for each category: its web shop (or Link Platform) and name, then its products there
CREATE PROCEDURE CompareCategories(IN LanguageCode VARCHAR(10), IN CategoryID1 INT, IN CustomerID1 INT, IN CategoryID2 INT, IN CustomerID2 INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT IFNULL(cu.Name, 'Link Platform') AS CustomerName, CategoryTranslatedName(c.CategoryID, LanguageCode) AS CategoryName
  FROM Categories c LEFT JOIN Customers cu ON cu.CustomerID = CustomerID1
  WHERE c.CategoryID = CategoryID1 AND c.isDeleted = 0
    AND (CustomerID1 IS NULL OR EXISTS (SELECT 1 FROM Customers_Categories cc WHERE cc.CustomerID = CustomerID1 AND cc.CategoryID = c.CategoryID));
  SELECT pc.ProductID, p.ProductIdManual, pn.PropertyValue AS ProductName, p.ImageName, p.SupplierID
  FROM Products_Categories pc LEFT JOIN Products p ON p.ProductID = pc.ProductID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = pc.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  WHERE pc.CategoryID = CategoryID1 AND pc.CustomerID = IFNULL(CustomerID1, 0) ORDER BY pc.ProductID;
  SELECT IFNULL(cu.Name, 'Link Platform') AS CustomerName, CategoryTranslatedName(c.CategoryID, LanguageCode) AS CategoryName
  FROM Categories c LEFT JOIN Customers cu ON cu.CustomerID = CustomerID2
  WHERE c.CategoryID = CategoryID2 AND c.isDeleted = 0
    AND (CustomerID2 IS NULL OR EXISTS (SELECT 1 FROM Customers_Categories cc WHERE cc.CustomerID = CustomerID2 AND cc.CategoryID = c.CategoryID));
  SELECT pc.ProductID, p.ProductIdManual, pn.PropertyValue AS ProductName, p.ImageName, p.SupplierID
  FROM Products_Categories pc LEFT JOIN Products p ON p.ProductID = pc.ProductID
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = pc.ProductID AND pn.PropertyName = 'ProductName'
    AND pn.LanguageID = (SELECT l.LanguageID FROM Languages l WHERE l.Code = LanguageCode)
  WHERE pc.CategoryID = CategoryID2 AND pc.CustomerID = IFNULL(CustomerID2, 0) ORDER BY pc.ProductID;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetPackingInfo(OUT RETURN_VALUE INT)
BEGIN
  SELECT pt.PackingTypeID, pt.PackingType, pt.Name FROM PackingTypes pt ORDER BY pt.PackingTypeID;
  SET RETURN_VALUE = 0;
END //

-- Bulk operations: Categories and Products come as JSON rows ({"CategoryID": ..} / {"ProductID": ..}).
-- tmpBulkCategories: the selected categories (Subcategories: with their sub-categories in the scope), tmpBulkProducts: the selected products
-- (Batches: with the other products of their batches)
CREATE PROCEDURE FillBulkSelection(IN pScope INT, IN pCategories LONGTEXT, IN pSubcategories BOOLEAN, IN pProducts LONGTEXT, IN pBatches BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBulkSelected;
  CREATE TEMPORARY TABLE tmpBulkSelected AS
    SELECT DISTINCT j.CategoryID FROM JSON_TABLE(IFNULL(pCategories, '[]'), '$[*]' COLUMNS(CategoryID INT PATH '$.CategoryID')) j;
  DROP TEMPORARY TABLE IF EXISTS tmpBulkCategories;
  CREATE TEMPORARY TABLE tmpBulkCategories AS
    SELECT s.CategoryID, CAST(NULL AS INT) AS SelectedParentID FROM tmpBulkSelected s; -- fixed value: a category selected itself has no selected parent
  IF IFNULL(pSubcategories, 0) = 1 THEN
    INSERT INTO tmpBulkCategories (CategoryID, SelectedParentID)
      SELECT c.CategoryID, s.CategoryID FROM Categories c
      JOIN tmpBulkSelected s ON s.CategoryID = IF(pScope = 0, c.ParentID,
        (SELECT cc.ParentID FROM Customers_Categories cc WHERE cc.CustomerID = pScope AND cc.CategoryID = c.CategoryID))
      WHERE c.isDeleted = 0;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpBulkProducts;
  CREATE TEMPORARY TABLE tmpBulkProducts AS
    SELECT DISTINCT j.ProductID FROM JSON_TABLE(IFNULL(pProducts, '[]'), '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j;
  IF IFNULL(pBatches, 0) = 1 THEN
    DROP TEMPORARY TABLE IF EXISTS tmpBulkBatches;
    CREATE TEMPORARY TABLE tmpBulkBatches AS
      SELECT DISTINCT p.ProductBatchID FROM Products p JOIN tmpBulkProducts b ON b.ProductID = p.ProductID WHERE p.ProductBatchID IS NOT NULL;
    INSERT INTO tmpBulkProducts (ProductID)
      SELECT p.ProductID FROM Products p JOIN tmpBulkBatches b ON b.ProductBatchID = p.ProductBatchID;
  END IF;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE BulkCopyCategoriesAndProducts(IN EvraFenAdmin BOOLEAN, IN SourceCustomerID INT, IN DestinationCustomerID INT,
  IN IncludeSubcategories BOOLEAN, IN IncludeProducts BOOLEAN, IN ExcludeCategories BOOLEAN, IN DestinationCategoryID INT,
  IN CopyBatchProducts BOOLEAN, IN Categories LONGTEXT, IN Products LONGTEXT, OUT NumberOfChanges INT, OUT RETURN_VALUE INT)
proc: BEGIN
  DECLARE vSource INT DEFAULT IFNULL(SourceCustomerID, 0);
  DECLARE vDestination INT DEFAULT IFNULL(DestinationCustomerID, 0);
  DECLARE vParentCustomerID INT DEFAULT (SELECT cu.ParentCustomerID FROM Customers cu WHERE cu.CustomerID = DestinationCustomerID);
  DECLARE vExclude BOOLEAN DEFAULT IFNULL(ExcludeCategories, 0) = 1;
  DECLARE vCopyCategories BOOLEAN DEFAULT JSON_LENGTH(IFNULL(Categories, '[]')) > 0 AND (NOT vExclude OR IFNULL(IncludeSubcategories, 0) = 1);
  SET NumberOfChanges = 0;
  SET RETURN_VALUE = 0;
  IF IFNULL(EvraFenAdmin, 0) = 0 AND vParentCustomerID IS NOT NULL AND NOT IFNULL(SourceCustomerID = vParentCustomerID, 0) THEN
    SET RETURN_VALUE = 105; LEAVE proc;
  END IF;
  IF DestinationCategoryID IS NOT NULL THEN
    IF vDestination > 0 AND NOT EXISTS (SELECT 1 FROM Customers_Categories cc WHERE cc.CustomerID = vDestination AND cc.CategoryID = DestinationCategoryID) THEN
      SET RETURN_VALUE = 101; LEAVE proc;
    END IF;
    IF vDestination = 0 AND NOT EXISTS (SELECT 1 FROM Categories c WHERE c.CategoryID = DestinationCategoryID AND c.isDeleted = 0) THEN
      SET RETURN_VALUE = 102; LEAVE proc;
    END IF;
    IF vCopyCategories AND NOT vExclude AND IncludeSubcategories THEN
      SET RETURN_VALUE = 106; LEAVE proc;
    END IF;
    IF vCopyCategories AND vDestination > 0 AND EXISTS (SELECT 1 FROM Customers_Categories cc WHERE cc.CustomerID = vDestination AND cc.CategoryID = DestinationCategoryID AND cc.ParentID IS NOT NULL) THEN
      SET RETURN_VALUE = 103; LEAVE proc;
    END IF;
    IF vCopyCategories AND vDestination = 0 AND EXISTS (SELECT 1 FROM Categories c WHERE c.CategoryID = DestinationCategoryID AND c.ParentID IS NOT NULL) THEN
      SET RETURN_VALUE = 104; LEAVE proc;
    END IF;
  END IF;
  CALL FillBulkSelection(vSource, Categories, IncludeSubcategories, Products, CopyBatchProducts, RETURN_VALUE);
  IF vCopyCategories AND vDestination > 0 THEN
    INSERT IGNORE INTO Customers_Categories (CustomerID, CategoryID, ParentID)
      SELECT vDestination, b.CategoryID, IF(vExclude, DestinationCategoryID, IFNULL(b.SelectedParentID, DestinationCategoryID))
      FROM tmpBulkCategories b JOIN Categories c ON c.CategoryID = b.CategoryID
      WHERE c.isDeleted = 0 AND NOT (vExclude AND b.SelectedParentID IS NULL);
    SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  END IF;
  IF IFNULL(IncludeProducts, 0) = 1 THEN
    INSERT IGNORE INTO Products_Categories (ProductID, CategoryID, CustomerID)
      SELECT DISTINCT pc.ProductID, IF(vExclude AND b.SelectedParentID IS NULL, DestinationCategoryID, b.CategoryID), vDestination
      FROM tmpBulkCategories b JOIN Products_Categories pc ON pc.CategoryID = b.CategoryID AND pc.CustomerID = vSource
      LEFT JOIN Products p ON p.ProductID = pc.ProductID
      WHERE IF(vExclude AND b.SelectedParentID IS NULL, DestinationCategoryID, b.CategoryID) IS NOT NULL
        AND (IFNULL(CopyBatchProducts, 0) = 1 OR p.ProductBatchID IS NULL);
    SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  END IF;
  IF DestinationCategoryID IS NOT NULL THEN
    INSERT IGNORE INTO Products_Categories (ProductID, CategoryID, CustomerID)
      SELECT b.ProductID, DestinationCategoryID, vDestination FROM tmpBulkProducts b;
    SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  END IF;
  -- a product in a web shop's categories is on that web shop
  INSERT IGNORE INTO Customers_Products (CustomerID, ProductID)
    SELECT DISTINCT pc.CustomerID, pc.ProductID FROM Products_Categories pc WHERE pc.CustomerID = vDestination AND vDestination > 0
      AND (pc.ProductID IN (SELECT b.ProductID FROM tmpBulkProducts b) OR IFNULL(IncludeProducts, 0) = 1
           AND (pc.CategoryID IN (SELECT b.CategoryID FROM tmpBulkCategories b) OR pc.CategoryID = DestinationCategoryID));
END //

-- the (product, category) rows a bulk remove takes away, in tmpBulkRemove
CREATE PROCEDURE FillBulkRemove(IN pScope INT, IN pCategoryID INT, IN pCategories LONGTEXT, IN pProducts LONGTEXT, IN pBatches BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  CALL FillBulkSelection(pScope, IF(pScope > 0, pCategories, NULL), 1, pProducts, pBatches, RETURN_VALUE);
  DROP TEMPORARY TABLE IF EXISTS tmpBulkRemove;
  CREATE TEMPORARY TABLE tmpBulkRemove AS
    SELECT pc.ProductID, pc.CategoryID FROM Products_Categories pc JOIN tmpBulkCategories b ON b.CategoryID = pc.CategoryID
    WHERE pc.CustomerID = pScope;
  INSERT INTO tmpBulkRemove (ProductID, CategoryID)
    SELECT pc.ProductID, pc.CategoryID FROM Products_Categories pc JOIN tmpBulkProducts b ON b.ProductID = pc.ProductID
    WHERE pc.CustomerID = pScope AND (pCategoryID IS NULL OR pc.CategoryID = pCategoryID);
END //

CREATE PROCEDURE BulkRemoveCheckProducts(IN CustomerID INT, IN CategoryID INT, IN Categories LONGTEXT, IN Products LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vScope INT DEFAULT IFNULL(CustomerID, 0);
  CALL FillBulkRemove(vScope, CategoryID, Categories, Products, 0, RETURN_VALUE);
  IF EXISTS (SELECT 1 FROM tmpBulkRemove r WHERE NOT EXISTS (SELECT 1 FROM Products_Categories pc
      WHERE pc.ProductID = r.ProductID AND pc.CustomerID = vScope
        AND NOT EXISTS (SELECT 1 FROM tmpBulkCategories b WHERE b.CategoryID = pc.CategoryID)
        AND NOT (pc.CategoryID = IFNULL(CategoryID, pc.CategoryID) AND EXISTS (SELECT 1 FROM tmpBulkProducts bp WHERE bp.ProductID = pc.ProductID)))) THEN
    SET RETURN_VALUE = IF(vScope > 0, 101, 102);
  ELSE
    SET RETURN_VALUE = 0;
  END IF;
END //

CREATE PROCEDURE BulkRemoveCategoriesAndProducts(IN CustomerID INT, IN CategoryID INT, IN RemoveBatchProducts BOOLEAN,
  IN Categories LONGTEXT, IN Products LONGTEXT, OUT NumberOfChanges INT, OUT RETURN_VALUE INT)
proc: BEGIN
  DECLARE vScope INT DEFAULT IFNULL(CustomerID, 0);
  SET NumberOfChanges = 0;
  SET RETURN_VALUE = 0;
  IF CategoryID IS NOT NULL AND vScope > 0 AND NOT EXISTS (SELECT 1 FROM Customers_Categories cc WHERE cc.CustomerID = vScope AND cc.CategoryID = CategoryID) THEN
    SET RETURN_VALUE = 101; LEAVE proc;
  END IF;
  IF CategoryID IS NOT NULL AND vScope = 0 AND NOT EXISTS (SELECT 1 FROM Categories c WHERE c.CategoryID = CategoryID AND c.isDeleted = 0) THEN
    SET RETURN_VALUE = 102; LEAVE proc;
  END IF;
  CALL FillBulkRemove(vScope, CategoryID, Categories, Products, RemoveBatchProducts, RETURN_VALUE);
  DELETE pc FROM Products_Categories pc JOIN tmpBulkRemove r ON r.ProductID = pc.ProductID AND r.CategoryID = pc.CategoryID
  WHERE pc.CustomerID = vScope;
  SET NumberOfChanges = ROW_COUNT();
  IF vScope > 0 THEN
    -- a product left in none of the web shop's categories is no longer on it
    DELETE cp FROM Customers_Products cp JOIN tmpBulkRemove r ON r.ProductID = cp.ProductID
    WHERE cp.CustomerID = vScope AND NOT EXISTS (SELECT 1 FROM Products_Categories pc WHERE pc.CustomerID = vScope AND pc.ProductID = cp.ProductID);
    DELETE cc FROM Customers_Categories cc JOIN tmpBulkCategories b ON b.CategoryID = cc.CategoryID WHERE cc.CustomerID = vScope;
    SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  END IF;
END //

CREATE PROCEDURE SetCategoriesAndProductsVisibleToChildWebshop(IN ParentCustomerID INT, IN ChildCustomerID INT, IN IncludeSubcategories BOOLEAN,
  IN IncludeProducts BOOLEAN, IN Categories LONGTEXT, IN Products LONGTEXT, OUT NumberOfChanges INT, OUT RETURN_VALUE INT)
proc: BEGIN
  SET NumberOfChanges = 0;
  SET RETURN_VALUE = 0;
  IF NOT EXISTS (SELECT 1 FROM Customers cu WHERE cu.CustomerID = ChildCustomerID AND cu.ParentCustomerID = ParentCustomerID) THEN
    SET RETURN_VALUE = 101; LEAVE proc;
  END IF;
  CALL FillBulkSelection(ParentCustomerID, Categories, IncludeSubcategories, Products, 0, RETURN_VALUE);
  INSERT IGNORE INTO Customers_Categories (CustomerID, CategoryID, ParentID)
    SELECT ChildCustomerID, cc.CategoryID, cc.ParentID FROM Customers_Categories cc JOIN tmpBulkCategories b ON b.CategoryID = cc.CategoryID
    WHERE cc.CustomerID = ParentCustomerID;
  SET NumberOfChanges = ROW_COUNT();
  IF IFNULL(IncludeProducts, 0) = 1 THEN
    INSERT IGNORE INTO Products_Categories (ProductID, CategoryID, CustomerID)
      SELECT pc.ProductID, pc.CategoryID, ChildCustomerID FROM Products_Categories pc JOIN tmpBulkCategories b ON b.CategoryID = pc.CategoryID
      WHERE pc.CustomerID = ParentCustomerID;
    SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  END IF;
  INSERT IGNORE INTO Products_Categories (ProductID, CategoryID, CustomerID)
    SELECT pc.ProductID, pc.CategoryID, ChildCustomerID FROM Products_Categories pc JOIN tmpBulkProducts b ON b.ProductID = pc.ProductID
    JOIN Customers_Categories ch ON ch.CustomerID = ChildCustomerID AND ch.CategoryID = pc.CategoryID
    WHERE pc.CustomerID = ParentCustomerID;
  SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
  INSERT IGNORE INTO Customers_Products (CustomerID, ProductID)
    SELECT DISTINCT pc.CustomerID, pc.ProductID FROM Products_Categories pc WHERE pc.CustomerID = ChildCustomerID
      AND (pc.ProductID IN (SELECT b.ProductID FROM tmpBulkProducts b) OR IFNULL(IncludeProducts, 0) = 1 AND pc.CategoryID IN (SELECT b.CategoryID FROM tmpBulkCategories b));
END //

CREATE PROCEDURE SetCategoriesAndProductsInvisibleToChildWebshop(IN ParentCustomerID INT, IN ChildCustomerID INT,
  IN Categories LONGTEXT, IN Products LONGTEXT, OUT NumberOfChanges INT, OUT RETURN_VALUE INT)
proc: BEGIN
  SET NumberOfChanges = 0;
  SET RETURN_VALUE = 0;
  IF NOT EXISTS (SELECT 1 FROM Customers cu WHERE cu.CustomerID = ChildCustomerID AND cu.ParentCustomerID = ParentCustomerID) THEN
    SET RETURN_VALUE = 101; LEAVE proc;
  END IF;
  CALL FillBulkRemove(ChildCustomerID, NULL, Categories, Products, 0, RETURN_VALUE);
  DELETE pc FROM Products_Categories pc JOIN tmpBulkRemove r ON r.ProductID = pc.ProductID AND r.CategoryID = pc.CategoryID
  WHERE pc.CustomerID = ChildCustomerID;
  SET NumberOfChanges = ROW_COUNT();
  DELETE cp FROM Customers_Products cp JOIN tmpBulkRemove r ON r.ProductID = cp.ProductID
  WHERE cp.CustomerID = ChildCustomerID AND NOT EXISTS (SELECT 1 FROM Products_Categories pc WHERE pc.CustomerID = ChildCustomerID AND pc.ProductID = cp.ProductID);
  DELETE cc FROM Customers_Categories cc JOIN tmpBulkCategories b ON b.CategoryID = cc.CategoryID WHERE cc.CustomerID = ChildCustomerID;
  SET NumberOfChanges = NumberOfChanges + ROW_COUNT();
END //

-- for each product given that belongs to a batch: its batch and the number of products in it
CREATE PROCEDURE GetProductBatchCount(IN ProductIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  SELECT p.ProductID, p.ProductBatchID, (SELECT COUNT(*) FROM Products b WHERE b.ProductBatchID = p.ProductBatchID) AS Cnt
  FROM Products p
  JOIN JSON_TABLE(ProductIDs, '$[*]' COLUMNS(ProductID INT PATH '$.ProductID')) j ON j.ProductID = p.ProductID
  WHERE p.ProductBatchID IS NOT NULL
  ORDER BY p.ProductID;
  SET RETURN_VALUE = 0;
END //

-- Campaigns: reward points are credited to users under a campaign; products are mapped to campaigns.
CREATE PROCEDURE AddCampaign(IN CampaignName VARCHAR(255), IN CampaignDesc VARCHAR(1000), IN validFrom DATETIME, IN validTo DATETIME,
  IN IsActive BOOLEAN, IN CreatedBy INT, OUT RETURN_VALUE INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Campaigns c WHERE c.CampaignName = CampaignName) THEN
    SELECT 2 AS Result;
  ELSE
    INSERT INTO Campaigns (CampaignName, CampaignDesc, ValidFrom, ValidTo, IsActive, CreatedBy)
    VALUES (CampaignName, CampaignDesc, validFrom, validTo, IFNULL(IsActive, 0), CreatedBy);
    SELECT 1 AS Result;
  END IF;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE UpdateCampaign(IN CampaignName VARCHAR(255), IN CampaignDesc VARCHAR(1000), IN validFrom DATETIME, IN validTo DATETIME,
  IN IsActive BOOLEAN, IN CampaignId INT, IN CreatedBy INT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Campaigns c SET c.CampaignName = CampaignName, c.CampaignDesc = CampaignDesc, c.ValidFrom = validFrom, c.ValidTo = validTo,
    c.IsActive = IFNULL(IsActive, 0), c.LastUpdatedBy = CreatedBy
  WHERE c.CampaignId = CampaignId;
  SELECT COUNT(*) AS Result FROM Campaigns c WHERE c.CampaignId = CampaignId;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetCampaigns(IN PageSize INT, IN PageIndex INT, IN IsProductMap BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 1);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1);
  SELECT c.CampaignId, c.CampaignName, c.CampaignDesc, c.ValidFrom, c.ValidTo, c.IsActive
  FROM Campaigns c
  WHERE IFNULL(IsProductMap, 0) = 0 OR EXISTS (SELECT 1 FROM CampaignProducts cp WHERE cp.CampaignId = c.CampaignId)
  ORDER BY c.CampaignId DESC LIMIT vSkip, vSize;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetCampaignId(IN CampaignId INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT c.CampaignId, c.CampaignName, c.CampaignDesc, c.ValidFrom, c.ValidTo, c.IsActive
  FROM Campaigns c WHERE c.CampaignId = CampaignId;
  SET RETURN_VALUE = 0;
END //

-- 0: no such campaign, 1: the user has had this campaign's reward already, 2: credited
CREATE PROCEDURE AddRewards(IN UserId INT, IN RewardPoints DECIMAL(18,4), IN CampaignId INT, IN ExpairyDate DATETIME, IN Active BOOLEAN,
  IN `Desc` VARCHAR(1000), IN Action VARCHAR(50), IN IsPointAdd BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Campaigns c WHERE c.CampaignId = CampaignId) THEN
    SELECT 0 AS Result;
  ELSEIF EXISTS (SELECT 1 FROM Rewards r WHERE r.UserId = UserId AND r.CampaignId = CampaignId) THEN
    SELECT 1 AS Result;
  ELSE
    INSERT INTO Rewards (UserId, CampaignId, RewardPoints, ExpiryDate, IsActive, Description, Action, IsPointAdd)
    VALUES (UserId, CampaignId, IFNULL(RewardPoints, 0), ExpairyDate, IFNULL(Active, 1), `Desc`, Action, IFNULL(IsPointAdd, 1));
    SELECT 2 AS Result;
  END IF;
  SET RETURN_VALUE = 0;
END //

-- 1: the campaign is not active now, 2: credited
CREATE PROCEDURE AddExtraReward(IN UserId INT, IN RewardPoints DECIMAL(18,4), IN CampaignId INT, IN ExpairyDate DATETIME, IN Active BOOLEAN,
  IN `Desc` VARCHAR(1000), IN Action VARCHAR(50), IN IsPointAdd BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Campaigns c WHERE c.CampaignId = CampaignId AND c.IsActive = 1
      AND (c.ValidFrom IS NULL OR c.ValidFrom <= NOW()) AND (c.ValidTo IS NULL OR c.ValidTo >= NOW())) THEN
    SELECT 1 AS Result;
  ELSE
    INSERT INTO Rewards (UserId, CampaignId, RewardPoints, ExpiryDate, IsActive, Description, Action, IsPointAdd)
    VALUES (UserId, CampaignId, IFNULL(RewardPoints, 0), ExpairyDate, IFNULL(Active, 1), `Desc`, Action, IFNULL(IsPointAdd, 1));
    SELECT 2 AS Result;
  END IF;
  SET RETURN_VALUE = 0;
END //

-- a user's campaigns with the points left under each
CREATE PROCEDURE FillUserCampaigns(IN pUserId INT, OUT RETURN_VALUE INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpUserCampaigns;
  CREATE TEMPORARY TABLE tmpUserCampaigns AS
  SELECT MIN(r.RewardId) AS RewardId, r.UserId AS UserID, c.CampaignId, c.CampaignName, c.CampaignDesc,
         SUM(IF(r.IsPointAdd, r.RewardPoints, -r.RewardPoints)) AS BalancePoints, MAX(r.ExpiryDate) AS RewardExpiredDate,
         c.ValidFrom AS CampaignExpiredFrom, c.ValidTo AS CampaignExpiredTo
  FROM Rewards r JOIN Campaigns c ON c.CampaignId = r.CampaignId
  WHERE r.UserId = pUserId AND r.IsActive = 1
  GROUP BY r.UserId, c.CampaignId, c.CampaignName, c.CampaignDesc, c.ValidFrom, c.ValidTo;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE GetMappedRewardList(IN PageSize INT, IN PageIndex INT, IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 1);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1);
  CALL FillUserCampaigns(UserId, RETURN_VALUE);
  SELECT u.* FROM tmpUserCampaigns u ORDER BY u.CampaignId LIMIT vSkip, vSize;
END //

CREATE PROCEDURE UserCampaign(IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  CALL FillUserCampaigns(UserId, RETURN_VALUE);
  SELECT u.* FROM tmpUserCampaigns u ORDER BY u.CampaignId;
END //

-- 0: no such campaign, 1: the product is mapped already, 2: mapped
CREATE PROCEDURE AddCampaignProduct(IN ProductId INT, IN CampaignId INT, IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM Campaigns c WHERE c.CampaignId = CampaignId) THEN
    SELECT 0 AS Result;
  ELSEIF EXISTS (SELECT 1 FROM CampaignProducts cp WHERE cp.CampaignId = CampaignId AND cp.ProductId = ProductId) THEN
    SELECT 1 AS Result;
  ELSE
    INSERT INTO CampaignProducts (CampaignId, ProductId, UserId) VALUES (CampaignId, ProductId, UserId);
    SELECT 2 AS Result;
  END IF;
  SET RETURN_VALUE = 0;
END //

-- 1: the product was not mapped, 2: unmapped
CREATE PROCEDURE DeleteCampaignProduct(IN ProductId INT, IN CampaignId INT, IN UserId INT, OUT RETURN_VALUE INT)
BEGIN
  -- unread: UserId (a campaign's product is unmapped whoever mapped it; the mapping row goes, so nothing keeps who unmapped it)
  DELETE cp FROM CampaignProducts cp WHERE cp.CampaignId = CampaignId AND cp.ProductId = ProductId;
  SELECT IF(ROW_COUNT() > 0, 2, 1) AS Result;
  SET RETURN_VALUE = 0;
END //

CREATE PROCEDURE CampaignProductList(IN PageSize INT, IN PageIndex INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vSize INT DEFAULT IFNULL(PageSize, 1);
  DECLARE vSkip INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 1);
  SELECT c.CampaignId, c.CampaignName, c.CampaignDesc, c.ValidFrom, c.ValidTo,
         (SELECT COUNT(*) FROM CampaignProducts cp WHERE cp.CampaignId = c.CampaignId) AS ProductCount
  FROM Campaigns c ORDER BY c.CampaignId DESC LIMIT vSkip, vSize;
  SET RETURN_VALUE = 0;
END //

-- a campaign and its products as the web shop shows them
CREATE PROCEDURE CampaignProduct(IN CampaignId INT, IN CustomerID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE vCurrencyID INT DEFAULT (SELECT c.CurrencyID FROM Customers cu JOIN Currencies c ON c.CurrencyID = cu.DefaultCurrencyID WHERE cu.CustomerID = CustomerID);
  DECLARE vLanguageCode VARCHAR(10) DEFAULT (SELECT l.Code FROM Customers cu JOIN Languages l ON l.LanguageID = cu.DefaultLanguageID WHERE cu.CustomerID = CustomerID);
  DROP TEMPORARY TABLE IF EXISTS tmpCampaignProducts;
  CREATE TEMPORARY TABLE tmpCampaignProducts AS
    SELECT cp.CampaignId, cp.ProductId AS ProductID FROM CampaignProducts cp JOIN Products p ON p.ProductID = cp.ProductId
    WHERE cp.CampaignId = CampaignId;
  SELECT c.CampaignId, c.CampaignName, c.CampaignDesc, c.ValidFrom, c.ValidTo,
         (SELECT COUNT(*) FROM tmpCampaignProducts x) AS NumberOfProducts
  FROM Campaigns c WHERE c.CampaignId = CampaignId;
  SELECT cp.CampaignId, p.ProductID, p.ProductIdManual, su.QualityLevel AS SupplierQualityLevel, p.ParentProductID, p.StockParentProductID,
         sp.DiscontinuedDate AS StockParentProductDiscontinuedDate,
         IFNULL(ProductText(p.ProductID, 'Products', vLanguageCode, 'ProductName', CustomerID), ProductAttributeName('Products', p.ProductID, 'ProductName', vLanguageCode)) AS ProductName,
         p.SupplierID, IFNULL(p.ImageName, '') AS ImageName, ProductAttributeName('Products', p.ProductID, 'ProductCardLabel', vLanguageCode) AS ProductCardLabel,
         ProductAttributeName('ProductUnits', p.ProductUnitID, 'ProductUnitName', vLanguageCode) AS ProductUnitName, cur.Code AS CurrencyCode,
         p.DeliveryWeeksFrom, p.DeliveryWeeksTo, p.MinimumOrder, p.isInternalStockProduct, p.StockBalance, prl.ProductionLineID AS PriorityProductProductionLineID,
         prl.ProductionDate, prl.DeliveryDate, ProductNearestDeliveryDate(p.ProductID) AS NearestDeliveryDate, ProductLineOrderedQuantity(prl.ProductionLineID) AS OrderedQuantity,
         p.TransportationOriginCountryCode, IFNULL(ProductAttributeName('Countries', co.CountryID, 'CountryName', vLanguageCode), co.Name) AS TransportationOriginCountryName, p.isMarketingProduct,
         IFNULL(p.BrandID, 0) AS BrandId, br.Name AS BrandName, pp.StockBalance AS ParentStockBalance, pp.OnStockFromDate AS ParentOnStockFromDate,
         ShoppingCart_TreatDeliveryWeeksAsDays(cu.CustomerID) AS TreatDeliveryWeeksAsDaysForISPs, p.ProductNewEndDate,
         IF(w.ProductDiscountPercentage IS NULL, p.ProductDiscountEndDate, w.ProductDiscountEndDate) AS ProductDiscountEndDate,
         IFNULL(w.ProductDiscountPercentage, p.ProductDiscountPercentage) AS ProductDiscountPercentage, ProductVATToInclude(CustomerID) AS VATPercentage
  FROM tmpCampaignProducts cp JOIN Products p ON p.ProductID = cp.ProductID
  LEFT JOIN Products pp ON pp.ProductID = IFNULL(p.ParentProductID, p.StockParentProductID)
  LEFT JOIN Products sp ON sp.ProductID = p.StockParentProductID
  LEFT JOIN Suppliers su ON su.SupplierID = p.SupplierID
  LEFT JOIN Currencies cur ON cur.CurrencyID = IFNULL(vCurrencyID, p.CurrencyID)
  LEFT JOIN ProductionLines prl ON prl.ProductionLineID = ProductPriorityLineID(p.ProductID)
  LEFT JOIN Countries co ON co.Alpha2Code = p.TransportationOriginCountryCode
  LEFT JOIN Brands br ON br.BrandId = p.BrandID
  LEFT JOIN Customers cu ON cu.CustomerID = CustomerID
  LEFT JOIN Customers_Products w ON w.ProductID = p.ProductID AND w.CustomerID = CustomerID;
  SELECT cp.CampaignId, pr.ProductID, pr.ProductPriceID, pr.MinimumQuantity, pr.MaximumQuantity,
         ConvertAmount(CustomerID, o.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, o.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, pr.Price)) AS Price, pr.isFixedPrice
  FROM tmpCampaignProducts cp JOIN Products p ON p.ProductID = cp.ProductID JOIN ProductPrices pr ON pr.ProductID IN (p.ProductID, p.ParentProductID)
  JOIN Products o ON o.ProductID = pr.ProductID
  ORDER BY pr.ProductID, pr.MinimumQuantity;
  SELECT cp.CampaignId, f.ProductID, f.LogoTypeID, f.NumberOfColors, f.LogoPositionID, f.LogoMaxAreaID
  FROM tmpCampaignProducts cp JOIN CustomerProductFixedLogos f ON f.ProductID = cp.ProductID AND f.CustomerID = CustomerID;
  SELECT pr.ProductID, ppp.ProductPriceID, ppp.LogoTypeID, ppp.NumberOfColors, ppp.LogoPositionID, ppp.LogoMaxAreaID,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, pr.ProductPriceID, pr.ProductPricePosition, ppp.Price)) AS Price, ppp.isFixedLogo
  FROM ProductPrintPrices ppp JOIN ProductPrices pr ON pr.ProductPriceID = ppp.ProductPriceID JOIN Products p ON p.ProductID = pr.ProductID
  WHERE pr.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SELECT cp.CampaignId, lp.ProductionLineID, lp.ProductionLinePriceID, lp.MinimumQuantity, lp.MaximumQuantity,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lp.Price)) AS Price, lp.isFixedPrice
  FROM tmpCampaignProducts cp JOIN Products p ON p.ProductID = cp.ProductID
  JOIN ProductionLines pl ON pl.ProductID = cp.ProductID JOIN ProductionLinePrices lp ON lp.ProductionLineID = pl.ProductionLineID;
  SELECT lp.ProductionLineID, lpp.ProductionLinePriceID, lpp.LogoTypeID, lpp.NumberOfColors, lpp.LogoPositionID, lpp.LogoMaxAreaID,
         ConvertAmount(CustomerID, p.CurrencyID, vCurrencyID, ShoppingCart_WithFees(CustomerID, p.SupplierID, NULL, lp.ProductPricePosition, lpp.Price)) AS Price, lpp.isFixedLogo
  FROM ProductionLinePrintPrices lpp JOIN ProductionLinePrices lp ON lp.ProductionLinePriceID = lpp.ProductionLinePriceID
  JOIN ProductionLines pl ON pl.ProductionLineID = lp.ProductionLineID JOIN Products p ON p.ProductID = pl.ProductID
  WHERE pl.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SELECT t.TranslationID, t.LanguageID, l.Code AS LanguageCode, t.ObjectID, t.ObjectType, t.PropertyName, t.PropertyValue
  FROM Translations t JOIN Languages l ON l.LanguageID = t.LanguageID
  WHERE t.ObjectType = 'Campaigns' AND t.ObjectID = CampaignId;
  SELECT pc.ProductID, c.ProductColorID, c.ColorCode, c.ParentColorID, ProductAttributeName('ProductColors', c.ProductColorID, 'ProductColorName', 'en') AS ProductColorName
  FROM Products_ProductColors pc JOIN ProductColors c ON c.ProductColorID = pc.ProductColorID
  WHERE pc.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', 'en') AS FutureStockName
  FROM ProductFutureStocks fs
  WHERE fs.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SELECT fs.FutureStockID, fs.ProductID, fs.Value, fs.Date, ProductAttributeName('ProductFutureStocks', fs.FutureStockID, 'FutureStockName', 'en') AS FutureStockName
  FROM ProductFutureStocks fs
  JOIN Products p ON fs.ProductID IN (p.ParentProductID, p.StockParentProductID)
  WHERE p.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SELECT d.ProductID, d.ProductDownloadID, d.URL FROM ProductDownloads d WHERE d.ProductID IN (SELECT x.ProductID FROM tmpCampaignProducts x);
  SET RETURN_VALUE = 0;
END //

DELIMITER ;
