-- Stand-in data for stubs/sqlserver.py: the ERP's sales documents, in SQLite.
-- Status: N open, S submitted, P posted, C closed, A approved.
CREATE TABLE Documents (
    DocNumber TEXT NOT NULL,
    TransType TEXT NOT NULL,
    Status TEXT NOT NULL DEFAULT 'N',
    LastEditedBy TEXT,
    LastEditedDate TEXT,
    Year TEXT,
    ItemCategory TEXT,
    Version TEXT,
    DispatchDate TEXT,
    PRJOUpdatedBy TEXT,
    SourceDocNumber TEXT,
    InABP INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (DocNumber, TransType)
);

INSERT INTO Documents (DocNumber, TransType, Status) VALUES
    ('SO-0001', 'SLSORD', 'N'),
    ('SQ-0001', 'SLSQUO', 'N'),
    ('DR-0001', 'SLSDRC', 'S');
