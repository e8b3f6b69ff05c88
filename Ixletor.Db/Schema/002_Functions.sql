-- Ixletor schema, part 2: functions and procedures (PL/pgSQL / SQL). Names fold to lower case like the tables.

-- Stays active on a day (status bit 1), one row per Klient (the latest begun when a day holds two, e.g. a
-- transfer). Called with a 'yyyyMMdd' literal, which PostgreSQL reads as a timestamp. A stay covers its
-- days from vonDatum through bisDatum (both stored as days).
CREATE OR REPLACE FUNCTION fnTdSeniorBelegung(Datum timestamp)
RETURNS TABLE (SeniorID int, BelegungID int, Zimmer varchar, Station varchar, AufnahmeNr varchar,
               vonDatum timestamp, bisDatum timestamp, imaginaer sqlbit, mehrfachbelegung sqlbit, Pflegeplanung sqlbit)
LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (sb.SeniorID)
           sb.SeniorID, sb.BelegungID, sb.Zimmer, z.Station, sb.AufnahmeNr, sb.vonDatum, sb.bisDatum,
           z.imaginaer, z.mehrfachbelegung, z.Pflegeplanung
    FROM tblSeniorBelegung sb
    LEFT JOIN tblZimmer z ON z.Zimmer = sb.Zimmer
    WHERE (sb.Status & 1) = 1
      AND sb.vonDatum < date_trunc('day', $1) + interval '1 day'
      AND sb.bisDatum >= date_trunc('day', $1)
    ORDER BY sb.SeniorID, sb.vonDatum DESC, sb.BelegungID DESC
$$;

-- Permission bit mask of a Mitarbeiter (claim pvalue); 0 for an unknown or ausgeblendet (Status bit 2) one.
CREATE OR REPLACE FUNCTION fnTdPValue(PflegerID int) RETURNS bigint
LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT p.PValue FROM tblPfleger p WHERE p.PflegerID = $1 AND (p.Status & 2) = 0), 0)
$$;

-- Numeric value at the start of a Pflegestufe text: '3' -> 3, '3a' -> 3, '2,5' -> 2.5, ' 4 ' -> 4;
-- the default when the text does not start with a number.
CREATE OR REPLACE FUNCTION fnTdChar2Dec(s varchar, def numeric) RETURNS numeric
LANGUAGE sql IMMUTABLE AS $$
    SELECT coalesce(replace(substring(trim($1) from '^[0-9]+(?:[.,][0-9]+)?'), ',', '.')::numeric, $2)
$$;

-- Whole number at the start of a Pflegestufe text: '3a' -> 3, '2,5' -> 2; NULL when there is none.
CREATE OR REPLACE FUNCTION fnTdChar2Int(s varchar) RETURNS int
LANGUAGE sql IMMUTABLE AS $$
    SELECT substring(trim($1) from '^[0-9]+')::int
$$;

-- Form chosen for the SQL Server stand-in: a PROCEDURE with the output values as INOUT parameters, in the
-- order of the T-SQL call, the parameter names quoted exactly as the code's SqlParameters name them (without @).
-- Call it positionally:  CALL proctblPflegerTokenCheck(@Token, NULL, NULL, NULL, NULL)
-- or through Npgsql with CommandType.StoredProcedure and parameters "Token" (Input) and "PflegerId", "SeniorId",
-- "HostId", "UseCase" (InputOutput, value DBNull). It returns one row (PflegerId, SeniorId, HostId, UseCase);
-- an unknown or expired token leaves all four NULL.
CREATE OR REPLACE PROCEDURE proctblPflegerTokenCheck("Token" uuid, INOUT "PflegerId" int, INOUT "SeniorId" int,
                                                     INOUT "HostId" int, INOUT "UseCase" int)
LANGUAGE plpgsql AS $$
BEGIN
    SELECT t.PflegerID, t.SeniorID, t.HostID, t.UseCase
      INTO "PflegerId", "SeniorId", "HostId", "UseCase"
      FROM tblPflegerToken t
     WHERE t.Token = "Token"
       AND (t.GültigBis IS NULL OR t.GültigBis >= localtimestamp);
    IF NOT FOUND THEN
        "PflegerId" := NULL; "SeniorId" := NULL; "HostId" := NULL; "UseCase" := NULL;
    END IF;
END
$$;

-- Checked delete of one row: EXEC procLöscheEintrag @id, 'tblPfleger', 'PflegerID', @m OUTPUT.
-- Form for the stand-in: a PROCEDURE, the message as last INOUT parameter:
--     CALL procLöscheEintrag(@id, 'tblPfleger', 'PflegerID', NULL)  -> one row (meldung)
-- Rows of the entity's own tables (names starting with the table name, e.g. tblPfleger1,
-- tblPflegerBezugspersonen, tblPflegerTeam) go with it. When a row of any other table still refers to the id
-- through a column of the key's name, nothing is deleted and Meldung says where; NULL = deleted.
CREATE OR REPLACE PROCEDURE procLöscheEintrag(ID int, Tabelle varchar, Spalte varchar, INOUT Meldung varchar)
LANGUAGE plpgsql AS $$
DECLARE
    t record;
    n bigint;
    belegt text := '';
    tab text := lower(Tabelle);
    col text := lower(Spalte);
BEGIN
    Meldung := NULL;
    IF NOT EXISTS (SELECT 1 FROM information_schema.columns c
                    WHERE c.table_schema = current_schema() AND c.table_name = tab AND c.column_name = col) THEN
        Meldung := 'Unbekannte Tabelle oder Spalte: ' || Tabelle || '.' || Spalte;
        RETURN;
    END IF;
    FOR t IN SELECT c.table_name FROM information_schema.columns c
              JOIN information_schema.tables tb ON tb.table_schema = c.table_schema AND tb.table_name = c.table_name
             WHERE c.table_schema = current_schema() AND tb.table_type = 'BASE TABLE'
               AND c.column_name = col AND c.table_name NOT LIKE tab || '%'
             ORDER BY c.table_name LOOP
        EXECUTE format('SELECT count(*) FROM %I WHERE %I = $1', t.table_name, col) INTO n USING ID;
        IF n > 0 THEN
            belegt := belegt || chr(10) || t.table_name || ' (' || n || ')';
        END IF;
    END LOOP;
    IF belegt <> '' THEN
        Meldung := 'Der Eintrag kann nicht gelöscht werden, weil er noch verwendet wird:' || belegt;
        RETURN;
    END IF;
    FOR t IN SELECT c.table_name FROM information_schema.columns c
              JOIN information_schema.tables tb ON tb.table_schema = c.table_schema AND tb.table_name = c.table_name
             WHERE c.table_schema = current_schema() AND tb.table_type = 'BASE TABLE'
               AND c.column_name = col AND c.table_name LIKE tab || '_%' LOOP
        EXECUTE format('DELETE FROM %I WHERE %I = $1', t.table_name, col) USING ID;
    END LOOP;
    EXECUTE format('DELETE FROM %I WHERE %I = $1', tab, col) USING ID;
END
$$;
