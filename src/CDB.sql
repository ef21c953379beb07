CREATE TABLE L_LuckyNumConfig (
    ConfigID INTEGER PRIMARY KEY,
    SubjectID int NOT NULL,
    ActionID int NOT NULL,
    BNumber int NOT NULL,
    ENumber int NOT NULL,
    StepSize int NOT NULL,
    Direction int NOT NULL,
    Mode int NOT NULL,
    IsDel int NOT NULL DEFAULT 0
);

CREATE TABLE L_LuckyNum (
    ConfigID int NOT NULL,
    Number int NOT NULL
);

CREATE VIEW v_L_LuckyNumConfig AS
SELECT ConfigID, SubjectID, ActionID, BNumber, ENumber, StepSize, Direction, Mode
FROM L_LuckyNumConfig
WHERE IsDel = 0;

CREATE VIEW v_L_LuckyNum AS
SELECT ConfigID, Number
FROM L_LuckyNum;
