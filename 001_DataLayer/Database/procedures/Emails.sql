-- Procedures of the e-mails: the message centre (inbox, sent, drafts, important, trash, conversations), its unread counts
-- and bulk actions, the log of auto-generated mails, and the order contents the auto-generated mails are written from.
DELIMITER //

CREATE VIEW EmailsList AS
  SELECT e.EmailID, e.SenderID, e.ReceiverID, e.CustomerID, c.Name AS CustomerName, c.ParentCustomerID, e.EmailTypeID, e.Subject, e.Body,
    e.SendingTime, e.SenderType, e.ReceiverType, e.RelatedToEmailID, e.OriginalEmailID, e.Status, e.isImportant, e.isDraft, e.isTrash,
    e.isDeleted, e.isUnreadLink, e.isUnreadWebshop, e.isUnreadByUser,
    IF(e.SenderType = 'USER', su.Name, sc.Name) AS SenderName, IF(e.SenderType = 'USER', su.Email, sc.ContactEmail) AS SenderEmail,
    IF(e.SenderType = 'USER', su.ImageName, sc.ImageName) AS SenderImageName,
    IF(e.ReceiverType = 'USER', ru.Name, rc.Name) AS ReceiverName, IF(e.ReceiverType = 'USER', ru.Email, rc.ContactEmail) AS ReceiverEmail,
    IF(e.ReceiverType = 'USER', ru.ImageName, rc.ImageName) AS ReceiverImageName,
    (SELECT COUNT(*) FROM Emails r WHERE r.OriginalEmailID = e.EmailID AND r.isDeleted = 0) AS TotalReplies
  FROM Emails e
  LEFT JOIN Customers c ON c.CustomerID = e.CustomerID
  LEFT JOIN Users su ON e.SenderType = 'USER' AND su.UserID = e.SenderID
  LEFT JOIN Customers sc ON IFNULL(e.SenderType, '') <> 'USER' AND sc.CustomerID = e.SenderID
  LEFT JOIN Users ru ON e.ReceiverType = 'USER' AND ru.UserID = e.ReceiverID
  LEFT JOIN Customers rc ON IFNULL(e.ReceiverType, '') <> 'USER' AND rc.CustomerID = e.ReceiverID //

CREATE PROCEDURE GetEmails(IN EmailID INT, IN AllEmails BOOLEAN, IN SendEmails BOOLEAN, IN Inbox BOOLEAN, IN Drafts BOOLEAN, IN Important BOOLEAN,
  IN Trash BOOLEAN, IN RelatedToEmailID INT, IN OriginalEmailID INT, IN UserID INT, IN CustomerID INT, IN PageSize INT, IN PageIndex INT,
  IN SetAsReadByUser BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  IF EmailID IS NOT NULL THEN
    IF IFNULL(SetAsReadByUser, 0) = 1 THEN
      UPDATE Emails e SET e.isUnreadByUser = 0 WHERE e.EmailID = EmailID;
    END IF;
    SELECT * FROM EmailsList e WHERE e.EmailID = EmailID AND e.isDeleted = 0;
  ELSE
    SELECT e.*, COUNT(*) OVER () AS TotalItemsCount, CAST(SUM(e.isUnreadByUser) OVER () AS SIGNED) AS NumberOfUnreadEmails,
      CAST(SUM(e.isUnreadWebshop) OVER () AS SIGNED) AS NoOfUnreadByWebshop
    FROM EmailsList e
    WHERE e.isDeleted = 0 AND e.isDraft = IFNULL(Drafts, 0) AND e.isTrash = IFNULL(Trash, 0)
      AND (IFNULL(Important, 0) = 0 OR e.isImportant = 1)
      AND (IFNULL(CustomerID, 0) = 0 OR e.CustomerID = CustomerID)
      AND (RelatedToEmailID IS NULL OR e.RelatedToEmailID = RelatedToEmailID)
      AND (RelatedToEmailID IS NOT NULL OR OriginalEmailID IS NULL OR e.OriginalEmailID = OriginalEmailID OR e.EmailID = OriginalEmailID)
      AND (UserID IS NULL OR (e.SenderType = 'USER' AND e.SenderID = UserID AND (IFNULL(AllEmails, 0) = 1 OR IFNULL(Inbox, 0) = 0))
        OR (e.ReceiverType = 'USER' AND e.ReceiverID = UserID AND (IFNULL(AllEmails, 0) = 1 OR IFNULL(SendEmails, 0) = 0)))
    ORDER BY e.SendingTime DESC, e.EmailID DESC
    LIMIT lim OFFSET off;
  END IF;
END //

CREATE PROCEDURE GetEmailsFilter(IN EmailID INT, IN AllEmails BOOLEAN, IN SendEmails BOOLEAN, IN Inbox BOOLEAN, IN Drafts BOOLEAN,
  IN Important BOOLEAN, IN Trash BOOLEAN, IN RelatedToEmailID INT, IN OriginalEmailID INT, IN RoleCode VARCHAR(50), IN CustomerID INT,
  IN PageSize INT, IN PageIndex INT, IN IncludeChildCustomers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  DECLARE lim INT DEFAULT IFNULL(PageSize, 2147483647);
  DECLARE off INT DEFAULT (IFNULL(PageIndex, 1) - 1) * IFNULL(PageSize, 0);
  SELECT e.*, COUNT(*) OVER () AS TotalItemsCount,
    CAST(SUM(IF(IFNULL(CustomerID, 0) = 0, e.isUnreadLink, e.isUnreadWebshop)) OVER () AS SIGNED) AS NumberOfUnreadEmails,
    CAST(SUM(e.isUnreadWebshop) OVER () AS SIGNED) AS NoOfUnreadByWebshop
  FROM EmailsList e
  WHERE e.isDeleted = 0 AND e.isDraft = IFNULL(Drafts, 0) AND e.isTrash = IFNULL(Trash, 0)
    AND (IFNULL(Important, 0) = 0 OR e.isImportant = 1)
    AND (IFNULL(CustomerID, 0) = 0 OR e.CustomerID = CustomerID OR (IFNULL(IncludeChildCustomers, 0) = 1 AND e.ParentCustomerID = CustomerID))
    AND (RelatedToEmailID IS NULL OR e.RelatedToEmailID = RelatedToEmailID)
    AND (RelatedToEmailID IS NOT NULL OR OriginalEmailID IS NULL OR e.OriginalEmailID = OriginalEmailID OR e.EmailID = OriginalEmailID)
    AND ((e.SenderType = RoleCode AND (IFNULL(AllEmails, 0) = 1 OR IFNULL(Inbox, 0) = 0))
      OR (e.ReceiverType = RoleCode AND (IFNULL(AllEmails, 0) = 1 OR IFNULL(SendEmails, 0) = 0)))
  ORDER BY e.SendingTime DESC, e.EmailID DESC
  LIMIT lim OFFSET off;
END //

CREATE PROCEDURE CreateEmail(IN SenderID INT, IN ReceiverID INT, IN CustomerID INT, IN EmailType VARCHAR(100), IN Subject VARCHAR(255),
  IN Body LONGTEXT, IN SenderType VARCHAR(50), IN ReceiverType VARCHAR(50), IN SendingTime DATETIME, IN RelatedToEmailID INT,
  IN OriginalEmailID INT, IN isDraft BOOLEAN, OUT EmailID INT, OUT RETURN_VALUE INT)
BEGIN
  DECLARE typeID INT DEFAULT (SELECT MIN(t.EmailTypeID) FROM EmailTypes t WHERE t.Code = EmailType);
  IF typeID IS NULL THEN
    INSERT INTO EmailTypes (Code) VALUES (IFNULL(EmailType, ''));
    SET typeID = LAST_INSERT_ID();
  END IF;
  INSERT INTO Emails (SenderID, ReceiverID, CustomerID, EmailTypeID, Subject, Body, SendingTime, SenderType, ReceiverType, RelatedToEmailID,
    OriginalEmailID, isDraft)
  VALUES (IFNULL(SenderID, 0), IFNULL(ReceiverID, 0), CustomerID, typeID, Subject, Body, SendingTime, SenderType, ReceiverType,
    RelatedToEmailID, OriginalEmailID, IFNULL(isDraft, 0));
  SET EmailID = LAST_INSERT_ID();
END //

CREATE PROCEDURE UpdateEmail(IN EmailID INT, IN Status VARCHAR(50), IN ReceiverID INT, IN isImportant BOOLEAN, IN isTrash BOOLEAN,
  IN isDeleted BOOLEAN, IN isDraft BOOLEAN, IN UserID INT, IN Body LONGTEXT, IN subject VARCHAR(255), OUT RETURN_VALUE INT)
BEGIN
  UPDATE Emails e SET e.Status = IFNULL(Status, e.Status), e.ReceiverID = IFNULL(ReceiverID, e.ReceiverID),
    e.isImportant = IFNULL(isImportant, e.isImportant), e.isTrash = IFNULL(isTrash, e.isTrash), e.isDeleted = IFNULL(isDeleted, e.isDeleted),
    e.isDraft = IFNULL(isDraft, e.isDraft), e.Body = IFNULL(Body, e.Body), e.Subject = IFNULL(subject, e.Subject),
    e.isUnreadByUser = IF(e.ReceiverType = 'USER' AND e.ReceiverID = UserID, 0, e.isUnreadByUser)
  WHERE e.EmailID = EmailID;
END //

CREATE PROCEDURE DeleteEmail(IN EmailID INT, OUT RETURN_VALUE INT)
BEGIN
  DELETE FROM Emails WHERE Emails.EmailID = EmailID;
  SET RETURN_VALUE = ROW_COUNT();
END //

CREATE PROCEDURE GetEmailsNo(IN Status VARCHAR(50), IN UserID INT, IN UserType VARCHAR(50), OUT Num INT, OUT RETURN_VALUE INT)
BEGIN
  SET Num = (SELECT COUNT(*) FROM Emails e
             WHERE e.Status = Status AND e.ReceiverID = UserID AND e.ReceiverType = UserType AND e.isDeleted = 0 AND e.isDraft = 0);
END //

CREATE PROCEDURE GetNumberOfUnreadMessages(IN CustomerID INT, OUT UnreadMessages INT, OUT UnreadInquiries INT, OUT UnreadClaims INT,
  OUT UnreadByWebshop INT, IN includeChildCustomers BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SET UnreadMessages = (SELECT COUNT(*) FROM EmailsList e
    WHERE e.isDeleted = 0 AND e.isDraft = 0 AND IF(CustomerID IS NULL, e.isUnreadLink, e.isUnreadWebshop) = 1
      AND (CustomerID IS NULL OR e.CustomerID = CustomerID OR (IFNULL(includeChildCustomers, 0) = 1 AND e.ParentCustomerID = CustomerID)));
  SET UnreadByWebshop = (SELECT COUNT(*) FROM EmailsList e
    WHERE e.isDeleted = 0 AND e.isDraft = 0 AND e.isUnreadWebshop = 1
      AND (CustomerID IS NULL OR e.CustomerID = CustomerID OR (IFNULL(includeChildCustomers, 0) = 1 AND e.ParentCustomerID = CustomerID)));
  SET UnreadInquiries = (SELECT COUNT(*) FROM Inquiries i LEFT JOIN Customers c ON c.CustomerID = i.CustomerID
    WHERE i.IsDeleted = 0 AND IF(CustomerID IS NULL, i.isUnreadLink, i.isUnreadWebshop) = 1
      AND (CustomerID IS NULL OR i.CustomerID = CustomerID OR (IFNULL(includeChildCustomers, 0) = 1 AND c.ParentCustomerID = CustomerID)));
  SET UnreadClaims = (SELECT COUNT(*) FROM Claims cl LEFT JOIN Customers c ON c.CustomerID = cl.CustomerID
    WHERE cl.isDeleted = 0 AND cl.Drafts = 0 AND IF(CustomerID IS NULL, cl.isUnreadLink, cl.isUnreadWebshop) = 1
      AND (CustomerID IS NULL OR cl.CustomerID = CustomerID OR (IFNULL(includeChildCustomers, 0) = 1 AND c.ParentCustomerID = CustomerID)));
END //

CREATE PROCEDURE SetEmailAsRead(IN EmailID INT, IN CustomerID INT, IN isUnread BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Emails e WHERE e.EmailID = EmailID AND e.isDeleted = 0);
  UPDATE Emails e SET e.isUnreadWebshop = IF(CustomerID IS NULL, e.isUnreadWebshop, IFNULL(isUnread, 0)),
    e.isUnreadLink = IF(CustomerID IS NULL, IFNULL(isUnread, 0), e.isUnreadLink)
  WHERE e.EmailID = EmailID AND e.isDeleted = 0;
END //

CREATE PROCEDURE SetEmailAsReadByUser(IN EmailID INT, IN isUnread BOOLEAN, OUT RETURN_VALUE INT)
BEGIN
  SET RETURN_VALUE = EXISTS (SELECT 1 FROM Emails e WHERE e.EmailID = EmailID AND e.isDeleted = 0);
  UPDATE Emails e SET e.isUnreadByUser = IFNULL(isUnread, 0) WHERE e.EmailID = EmailID AND e.isDeleted = 0;
END //

CREATE PROCEDURE EmailBulkActions(IN ActionType VARCHAR(20), IN Value INT, IN UserID INT, IN EmailIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Emails e JOIN JSON_TABLE(IFNULL(EmailIDs, '[]'), '$[*]' COLUMNS(EmailID INT PATH '$.EmailID')) j ON j.EmailID = e.EmailID
  SET e.isTrash = IF(ActionType = 'TRASH', Value, e.isTrash), e.isDeleted = IF(ActionType = 'DELETE', Value, e.isDeleted),
    e.isImportant = IF(ActionType = 'IMPORTANT', Value, e.isImportant), e.isDraft = IF(ActionType = 'DRAFT', Value, e.isDraft)
  WHERE UserID IS NULL OR e.CustomerID = UserID;
  SET RETURN_VALUE = (SELECT COUNT(*) FROM Emails e JOIN JSON_TABLE(IFNULL(EmailIDs, '[]'), '$[*]' COLUMNS(EmailID INT PATH '$.EmailID')) j
    ON j.EmailID = e.EmailID WHERE UserID IS NULL OR e.CustomerID = UserID);
END //

CREATE PROCEDURE MoveEmail(IN `From` VARCHAR(20), IN `To` VARCHAR(20), IN UserID INT, IN EmailIDs LONGTEXT, OUT RETURN_VALUE INT)
BEGIN
  UPDATE Emails e JOIN JSON_TABLE(IFNULL(EmailIDs, '[]'), '$[*]' COLUMNS(EmailID INT PATH '$.EmailID')) j ON j.EmailID = e.EmailID
  SET e.isTrash = IF(`To` = 'TRASH', 1, IF(`From` = 'TRASH', 0, e.isTrash)),
    e.isImportant = IF(`To` = 'IMPORTANT', 1, IF(`From` = 'IMPORTANT', 0, e.isImportant)),
    e.isDraft = IF(`To` = 'DRAFTS', 1, IF(`From` = 'DRAFTS', 0, e.isDraft))
  WHERE (e.SenderType = 'USER' AND e.SenderID = UserID) OR (e.ReceiverType = 'USER' AND e.ReceiverID = UserID);
  SET RETURN_VALUE = ROW_COUNT() > 0;
END //

-- Auto-generated mails: the order, its customer and its items the order and dispatch mails are written from.

CREATE VIEW OrderedEmailItems AS
  SELECT oi.OrderItemID, oi.OrderID, oi.SuborderID, o.OrderIdManual, oi.ProductID, p.ProductBatchID, oi.ProductColorID, p.ProductIdManual,
    p.SupplierID, p.ImageName AS ProductImageName, oi.isSampleWithLogo, oi.isSampleWithoutLogo, oi.Quantity AS OrderedQuantity,
    CAST(IFNULL((SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.OrderItemID <> oi.OrderItemID AND x.isDeleted = 0), 0) AS SIGNED) AS ProductionLineOrderedQuantity,
    IFNULL(p.MinimumProductionOrder, 0) AS MinimumProductionOrder, oi.TrackingNumber, oi.ShippingCompany, oi.isExpressOrder
  FROM OrderItems oi
  JOIN Orders o ON o.OrderID = oi.OrderID
  JOIN Products p ON p.ProductID = oi.ProductID
  WHERE oi.isDeleted = 0 //

CREATE PROCEDURE GetOrderedEmailContent(IN OrderID INT, IN LanguageCode VARCHAR(10), IN SuborderID INT, OUT RETURN_VALUE INT)
BEGIN
  -- the order mails ask for Danish as 'dk' (the code of their text files); the language's code is 'da'
  SET LanguageCode = IF(LanguageCode = 'dk', 'da', LanguageCode);
  SELECT o.OrderID, o.OrderIdManual, o.CustomerID, o.UserID, u.Name AS UserName, c.ImageName AS CustomerImageName, c.ContactEmail AS CustomerEmail,
    c.ContactNumber AS CustomerContactNumber, c.Website AS CustomerWebsite, c.DomainName, c.isSocialMediaSharingEnabled,
    (SELECT t.Main FROM CustomerThemes t WHERE t.CustomerID = o.CustomerID ORDER BY t.ThemeID LIMIT 1) AS CustomerThemeColor
  FROM Orders o
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  WHERE o.OrderID = OrderID;

  SELECT i.*, pn.PropertyValue AS ProductName, pd.PropertyValue AS ProductDescription
  FROM OrderedEmailItems i
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = i.ProductID AND pn.PropertyName = 'ProductName' AND pn.LanguageID = l.LanguageID
  LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = i.ProductID AND pd.PropertyName = 'ProductDescription' AND pd.LanguageID = l.LanguageID
  WHERE i.OrderID = OrderID
  ORDER BY i.OrderItemID;

  SELECT i.*, pn.PropertyValue AS ProductName, pd.PropertyValue AS ProductDescription
  FROM OrderedEmailItems i
  LEFT JOIN Languages l ON l.Code = LanguageCode
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = i.ProductID AND pn.PropertyName = 'ProductName' AND pn.LanguageID = l.LanguageID
  LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = i.ProductID AND pd.PropertyName = 'ProductDescription' AND pd.LanguageID = l.LanguageID
  WHERE i.OrderID = OrderID AND i.SuborderID = SuborderID
  ORDER BY i.OrderItemID;
END //

CREATE PROCEDURE GetSocialMedia(IN OrderID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT sm.SocialMediaID, sm.Name AS SocialMedia, sm.ShortCode
  FROM Orders o
  JOIN Customers_SocialMedias csm ON csm.CustomerID = o.CustomerID
  JOIN SocialMedias sm ON sm.SocialMediaID = csm.SocialMediaID AND sm.isDeleted = 0
  WHERE o.OrderID = OrderID
  ORDER BY sm.SocialMediaID;
END //

CREATE PROCEDURE GetOrderItemsForMPQNotification(IN OrderItemID INT, OUT RETURN_VALUE INT)
BEGIN
  SELECT oi.OrderItemID, oi.OrderID, o.OrderIdManual, o.CustomerID, o.LanguageCode, oi.ProductID, p.ProductBatchID, oi.ProductColorID,
    p.ProductIdManual, p.SupplierID, p.ImageName AS ProductImageName, IFNULL(p.MinimumProductionOrder, 0) AS MinimumProductionOrder, pn.PropertyValue AS ProductName,
    pd.PropertyValue AS ProductDescription, un.PropertyValue AS ProductUnitName, pl.ProductionDate, pl.DeliveryDate,
    CAST((SELECT SUM(x.Quantity) FROM OrderItems x WHERE x.ProductionLineID = oi.ProductionLineID AND x.isDeleted = 0) AS SIGNED) AS TotalOrderedQuantity,
    u.Name AS UserName, u.Email AS UserEmail, c.ImageName AS CustomerImageName, c.ContactEmail AS CustomerEmail, c.ContactNumber AS CustomerPhone,
    c.SupportEmail AS CustomerSupportEmail, c.Website AS CustomerWebsite, c.DomainName, c.isSocialMediaSharingEnabled, c.ChangeDeliveryDateText
  FROM OrderItems mpq
  JOIN OrderItems oi ON oi.ProductionLineID = mpq.ProductionLineID AND oi.isDeleted = 0
  JOIN Orders o ON o.OrderID = oi.OrderID AND o.isDeleted = 0
  JOIN Products p ON p.ProductID = oi.ProductID
  JOIN ProductionLines pl ON pl.ProductionLineID = oi.ProductionLineID
  JOIN Customers c ON c.CustomerID = o.CustomerID
  LEFT JOIN Users u ON u.UserID = o.UserID
  LEFT JOIN Languages l ON l.Code = o.LanguageCode
  LEFT JOIN Translations pn ON pn.ObjectType = 'Products' AND pn.ObjectID = oi.ProductID AND pn.PropertyName = 'ProductName' AND pn.LanguageID = l.LanguageID
  LEFT JOIN Translations pd ON pd.ObjectType = 'Products' AND pd.ObjectID = oi.ProductID AND pd.PropertyName = 'ProductDescription' AND pd.LanguageID = l.LanguageID
  LEFT JOIN Translations un ON un.ObjectType = 'ProductUnits' AND un.ObjectID = p.ProductUnitID AND un.LanguageID = l.LanguageID
  WHERE mpq.OrderItemID = OrderItemID
  ORDER BY oi.OrderID, oi.OrderItemID;
END //

DELIMITER ;
