-- Procedures that the shared helper methods call from many parts (Helper.getParentEmployeeId, Add_Notification_Details).
CREATE TABLE IF NOT EXISTS NotificationDetails (
    MessageId BIGINT AUTO_INCREMENT PRIMARY KEY,
    SenderEmployeeId BIGINT NOT NULL,
    MessageText VARCHAR(500) NULL,
    EventName VARCHAR(500) NULL,
    ReceiverEmployeeId BIGINT NOT NULL,
    Status VARCHAR(20) NOT NULL DEFAULT 'Unread',
    CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DROP PROCEDURE IF EXISTS EmployeeMaster_Get_ParentEmployeeId;
DROP PROCEDURE IF EXISTS Notification_Details_Save;
DELIMITER //
CREATE PROCEDURE EmployeeMaster_Get_ParentEmployeeId(IN EmployeeId BIGINT)
BEGIN
    SELECT IFNULL(e.ParentEmployeeId, 0) AS ParentEmployeeId FROM EmployeeMaster e WHERE e.EmployeeId = EmployeeId;
END //

-- MessageId 0 adds a message; another id updates that one.
CREATE PROCEDURE Notification_Details_Save(IN MessageId BIGINT, IN SenderEmployeeId BIGINT, IN MessageText VARCHAR(500), IN EventName VARCHAR(500), IN ReceiverEmployeeId BIGINT)
BEGIN
    IF IFNULL(MessageId, 0) = 0 THEN
        INSERT INTO NotificationDetails (SenderEmployeeId, MessageText, EventName, ReceiverEmployeeId)
        VALUES (SenderEmployeeId, MessageText, EventName, ReceiverEmployeeId);
        SELECT LAST_INSERT_ID();
    ELSE
        UPDATE NotificationDetails n SET n.MessageText = MessageText, n.EventName = EventName WHERE n.MessageId = MessageId;
        SELECT MessageId;
    END IF;
END //
DELIMITER ;
