-- The recognition database of the core server stand-in, made at its start: the counting templates (the client's
-- counting scenarios and the rules of its alarm manager extension) and the counts, with the columns that the
-- client's SQL and its CountingTemplates and CountingEventData classes read and write (times in ms since 1970).
-- ID keeps the order in which the rows of one template were added.
CREATE TABLE COUNTING_TEMPLATES (
    ID INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL,
    CHANNELID INTEGER,
    RULEID INTEGER,
    PERIOD TEXT,
    NUMBER INTEGER,
    TIMEINTERVALL TEXT,
    RESTRICTIONSIGN TEXT,
    RESTRICTIONNUMBER TEXT,
    RESTRICTIONNUMBERBETWEEN TEXT,
    AVERAGE BOOLEAN,
    INTERVALL INTEGER,
    COMBSIGN TEXT,
    ALARM INTEGER,
    ISENABLED BOOLEAN,
    ISREPORTINGORVA INTEGER,
    RESETTIME INTEGER,
    RESETINTERVAL INTEGER,
    ALARMCONDITION INTEGER,
    ALARMVALUE INTEGER
);

CREATE TABLE COUNTING_EVENT_DATA (
    DELTA INTEGER,
    START_TIME INTEGER,
    END_TIME INTEGER,
    RULE_ID INTEGER,
    CHANNEL_ID INTEGER
);
