-- Ixletor schema, part 3: views.

-- The current stay per Klient (today); see fnTdSeniorBelegung.
CREATE VIEW qryAktuelleBelegung AS
    SELECT * FROM fnTdSeniorBelegung(localtimestamp);

-- Pairs of overlapping active stays of two Klienten in one real room that is not meant for several.
-- A stay ending on the day the other begins does not overlap.
CREATE VIEW qryCheckSeniorBelegungMehrfachbelegung AS
    SELECT sb0.Zimmer, sb0.SeniorID, sb0.vonDatum, sb0.bisDatum,
           sb1.SeniorID AS SeniorID1, sb1.vonDatum AS vonDatum1, sb1.bisDatum AS bisDatum1
    FROM tblSeniorBelegung sb0
    JOIN tblSeniorBelegung sb1 ON sb1.Zimmer = sb0.Zimmer AND sb1.BelegungID > sb0.BelegungID
                              AND sb1.SeniorID <> sb0.SeniorID
                              AND sb1.vonDatum < sb0.bisDatum AND sb0.vonDatum < sb1.bisDatum
    JOIN tblZimmer z ON z.Zimmer = sb0.Zimmer
    WHERE (sb0.Status & 1) = 1 AND (sb1.Status & 1) = 1
      AND z.mehrfachbelegung = 0 AND z.imaginaer = 0;

-- (SeniorID, AufnahmeNr) whose numbering breaks the rule the stay screen follows: a stay that begins while the
-- previous one ends (same day or the day after) continues its admission and keeps its number, any other stay
-- is a new admission with a new number. Flagged: a number carried over a gap, and a continuing stay with
-- another number (both numbers). Only active stays in real rooms with a number count.
CREATE VIEW qryCheckSeniorBelegungAufnahmeNr AS
    WITH s AS (
        SELECT sb.SeniorID, sb.AufnahmeNr,
               lag(sb.AufnahmeNr) OVER w AS vorherNr,
               lag(sb.bisDatum) OVER w AS vorherBis,
               sb.vonDatum
        FROM tblSeniorBelegung sb
        JOIN tblZimmer z ON z.Zimmer = sb.Zimmer AND z.imaginaer = 0
        WHERE (sb.Status & 1) = 1 AND length(coalesce(sb.AufnahmeNr, '')) > 0
        WINDOW w AS (PARTITION BY sb.SeniorID ORDER BY sb.vonDatum, sb.BelegungID)),
    f AS (
        SELECT s.*, (s.vorherBis::date - s.vonDatum::date) BETWEEN 0 AND 1 AS weiter
        FROM s WHERE s.vorherNr IS NOT NULL)
    SELECT SeniorID, AufnahmeNr FROM f WHERE weiter AND AufnahmeNr <> vorherNr
    UNION SELECT SeniorID, vorherNr FROM f WHERE weiter AND AufnahmeNr <> vorherNr
    UNION SELECT SeniorID, AufnahmeNr FROM f WHERE NOT weiter AND AufnahmeNr = vorherNr;

-- Per Klient the first day of the latest admission: the latest start of an active stay in a real room that
-- does not continue an earlier one (see qryCheckSeniorBelegungAufnahmeNr).
CREATE VIEW qrySeniorBelegungLetzteAufnahme AS
    WITH s AS (
        SELECT sb.SeniorID, sb.vonDatum, lag(sb.bisDatum) OVER (PARTITION BY sb.SeniorID ORDER BY sb.vonDatum, sb.BelegungID) AS vorherBis
        FROM tblSeniorBelegung sb
        JOIN tblZimmer z ON z.Zimmer = sb.Zimmer AND z.imaginaer = 0
        WHERE (sb.Status & 1) = 1)
    SELECT SeniorID, max(vonDatum) AS LetzteAufn
    FROM s
    WHERE vorherBis IS NULL OR NOT ((vorherBis::date - vonDatum::date) BETWEEN 0 AND 1)
    GROUP BY SeniorID;

-- Per-connection selections (reports DELETE, INSERT and join them on one connection).
CREATE VIEW qryhtblStation AS SELECT Station FROM htblStation WHERE SPID = pg_backend_pid();
CREATE VIEW qryhtblSeniorID AS SELECT SeniorID FROM htblSeniorID WHERE SPID = pg_backend_pid();
CREATE VIEW qryhtblDatum AS SELECT von FROM htblDatum WHERE SPID = pg_backend_pid();
