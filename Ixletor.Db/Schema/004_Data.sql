-- Ixletor schema, part 4: the rows a new database needs before anyone can use it, in their plainest form.

-- The first Mitarbeiter (sign-in subject "1&server&database"), with every permission bit.
INSERT INTO tblPfleger (PflegerID, Nachname, Vorname, Benutzername, PValue) VALUES (1, 'Administrator', '', 'admin', -1);
INSERT INTO tblPfleger1 (PflegerID) VALUES (1);
SELECT setval(pg_get_serial_sequence('tblpfleger', 'pflegerid'), 1);

-- Address types: 1 = Klient address, 3 = stand-alone contact (tdSQLBenutzer.tdAddBperson); the screens take the first by Maske.
INSERT INTO tblBezugspersonTyp (BezugsTypID, Bezeichnung, Maske) VALUES (1, 'Adresse', '1'), (2, 'Firma', '2'), (3, 'Kontakt', '3');
SELECT setval(pg_get_serial_sequence('tblbezugspersontyp', 'bezugstypid'), 3);

INSERT INTO tblBeziehungsBezeichnung (Bezeichnung) VALUES
    ('Angehörige(r)'), ('Ehepartner(in)'), ('Tochter'), ('Sohn'), ('Sachwalter(in)'), ('Hausarzt'), ('Kostenträger');

-- Countries: ISO code and name (tblSenior1.Staatsangehörigkeit holds the name)
INSERT INTO tblLand (Land, Bezeichnung) VALUES
    ('AT', 'Österreich'), ('DE', 'Deutschland'), ('CH', 'Schweiz'), ('IT', 'Italien'), ('SI', 'Slowenien'),
    ('HU', 'Ungarn'), ('SK', 'Slowakei'), ('CZ', 'Tschechien'), ('HR', 'Kroatien'), ('RS', 'Serbien'),
    ('BA', 'Bosnien und Herzegowina'), ('RO', 'Rumänien'), ('PL', 'Polen'), ('TR', 'Türkei');

-- The care-level system the Datenmeldung reads (settings AbrechnungPflegeStufeSystemID, ...IDBPG): Pflegegeld, Stufen 1-7.
-- Pflegegeld levels are granted by hours, not by the points of detail items: bisPunkte stays 0.
INSERT INTO tblPflegeStufeSystem (PflegeStufeSystemID, Bezeichnung, BemerkungPunkt, Verwaltung) VALUES (1, 'Pflegegeld', 0, 1);
SELECT setval(pg_get_serial_sequence('tblpflegestufesystem', 'pflegestufesystemid'), 1);
INSERT INTO tblPflegeStufe (PflegeStufeSystemID, PS, Bezeichnung)
    SELECT 1, n::varchar, 'Pflegegeldstufe ' || n FROM generate_series(1, 7) n;

-- One ward with two rooms and the imaginary room for hospital stays.
INSERT INTO tblStation (Station, Mandant) VALUES ('Station 1', 'Haus');
INSERT INTO tblZimmer (Zimmer, Station, imaginaer, Pflegeplanung) VALUES
    ('101', 'Station 1', 0, 0), ('102', 'Station 1', 0, 0), ('Krankenhaus', 'Station 1', 1, 1);

-- Global settings (Typ 1)
INSERT INTO tblEinstellungText (Typ, Bezeichnung, Wert) VALUES
    (1, 'AbrechnungPflegeStufeSystemID', '1'),
    (1, 'AbrechnungPflegeStufeSystemIDBPG', '1'),
    (1, 'ListenFeldAbwesenheit', 'Krankenhaus;Urlaub;Sonstiges'),
    (1, 'frmSeniorAuswahlSpalte2', '0');

-- Report header image: a blank (white) 8x8 JPEG.
INSERT INTO tblBLOB (Bezeichnung, Version, BLOB) VALUES ('Kopf.jpg', '1', decode(
    'ffd8ffe000104a46494600010100000100010000ffdb00430001010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101ffc0000b080008000801011100ffc4001400010000000000000000000000000000000affc40014100100000000000000000000000000000000ffda0008010100003f007f87ffd9',
    'hex'));
