-- Datenmeldung entries (tblSenior2) written without an end date are open-ended: 31.12.2077, the
-- open-end date the code uses, as for stays.
ALTER TABLE tblSenior2 ALTER COLUMN bisDatum SET DEFAULT '2077-12-31';
