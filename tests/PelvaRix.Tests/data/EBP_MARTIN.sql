-- Second EBP database for the SQL Server stand-in: listed and ticked, never read.
CREATE TABLE TimelessSociety (CompanyName TEXT, main INTEGER);
