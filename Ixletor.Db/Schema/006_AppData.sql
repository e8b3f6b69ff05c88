-- Rows and a trigger the Ixletor.App (005) screens need before a user can run them.
-- The resident list's second column: '0' makes frmSeniorAuswahl select the number 0, which its
-- string column cannot take; the room of the current stay ('3') is the code's own default.
UPDATE tblEinstellungText SET Wert = '3' WHERE Bezeichnung = 'frmSeniorAuswahlSpalte2' AND Wert = '0';
-- One Vodamep report setting, so the Datenmeldung screens have a tab: StatLp of the house's
-- stations, sent to the receiving server stand-in (stubs/VodamepServer, http://localhost:5100).
INSERT INTO tblEinstellungText (Typ, Bezeichnung, Wert)
SELECT 1, 'VodamepSettingsNamen', 'StatLp'
WHERE NOT EXISTS (SELECT 1 FROM tblEinstellungText WHERE Bezeichnung = 'VodamepSettingsNamen');
INSERT INTO tblEinstellungText (Typ, Bezeichnung, Wert)
SELECT 1, 'VodamepSettings:StatLp', '{"BerichtTyp":"StatLp","Benutzer":"ixletor","Einrichtungsname":"Haus","Einrichtungsnummer":"1","Endpunkt":"http://localhost:5100/","FilterStationMandant":"Haus","Kennwort":"ixletor"}'
WHERE NOT EXISTS (SELECT 1 FROM tblEinstellungText WHERE Bezeichnung = 'VodamepSettings:StatLp');
-- Every staff member has its tblPfleger1 row (SfrmPflegerStammdaten reads it with Single; tdAddPfleger
-- inserts only into tblPfleger).
CREATE OR REPLACE FUNCTION trgPfleger1Anlegen() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO tblPfleger1 (PflegerID) VALUES (NEW.PflegerID) ON CONFLICT DO NOTHING;
    RETURN NEW;
END $$;
DROP TRIGGER IF EXISTS trgPfleger1Anlegen ON tblPfleger;
CREATE TRIGGER trgPfleger1Anlegen AFTER INSERT ON tblPfleger FOR EACH ROW EXECUTE FUNCTION trgPfleger1Anlegen();
INSERT INTO tblPfleger1 (PflegerID) SELECT PflegerID FROM tblPfleger p
WHERE NOT EXISTS (SELECT 1 FROM tblPfleger1 p1 WHERE p1.PflegerID = p.PflegerID);
