-- Columns Ixletor.App (005) reads and writes: staff master data (SfrmPflegerStammdaten) and the
-- key of a staff member's address link under the name both link tables share (ITblXXXBezugspersonen.BezugId).
ALTER TABLE tblPfleger1 ADD COLUMN IF NOT EXISTS Geburtstag timestamp, ADD COLUMN IF NOT EXISTS Staatsbürgerschaft varchar,
    ADD COLUMN IF NOT EXISTS Dienstbeginn timestamp, ADD COLUMN IF NOT EXISTS Geschlecht varchar,
    ADD COLUMN IF NOT EXISTS Versicherung1 varchar, ADD COLUMN IF NOT EXISTS Familienstand varchar,
    ADD COLUMN IF NOT EXISTS AnzKinder smallint, ADD COLUMN IF NOT EXISTS AlterKinder varchar,
    ADD COLUMN IF NOT EXISTS Notiz varchar;
ALTER TABLE tblPflegerBezugspersonen RENAME COLUMN PflegerBezugID TO BezugID;
