-- Stand-in for the national cadastre database (Matrikkelen) that "Matrikkel ▸ vask DB" and
-- "eier-vask DB" read through clsDataIO (clsImport.GabMatrikkel FraMatrikkel_DB, with the queries in
-- clsImport.HentDataFraMatrikkel and clsImport.KoordinaterOgNortim HentBareKoordFraMatrikkel).
-- Only the tables and columns those queries read are here: no other columns, keys or indexes.
-- make-matrikkel.sh turns this file into an SQLite file; the "Matrikkel" path setting then names
-- that file (see stubs/matrikkel/README.md).

-- Bygninger; CLASS = 'BYGNING'. NORD/OST with KOORDINATSYSTEMKODE 22 (UTM 32) or 25 (UTM 35) are
-- converted to UTM 33; with any other code they are taken as UTM 33 (ETRS89) as they stand.
CREATE TABLE BYGG (
    ID                  INTEGER,
    BYGNINGSNR          INTEGER,
    BYGNINGSTYPEKODE    INTEGER,
    ANTALLETASJER       INTEGER,
    NORD                DOUBLE,
    OST                 DOUBLE,
    KOORDINATSYSTEMKODE INTEGER,
    ANTALLBOENHETER     INTEGER,
    CLASS               VARCHAR(40)
);

-- Bruksenheter; nummeret er ETASJEPLANKODE + ETASJENR + LOPENR (H0101), typekode B/F/I = bolig
CREATE TABLE BRUKSENHET (
    ID                  INTEGER,
    BYGGID              INTEGER,
    ADRESSEID           INTEGER,
    MATRIKKELENHETID    INTEGER,
    BRUKSENHETSTYPEKODE VARCHAR(2),
    ETASJEPLANKODE      VARCHAR(2),
    ETASJENR            INTEGER,
    LOPENR              INTEGER
);

CREATE TABLE ADRESSE (
    ID               INTEGER,
    GATEID           INTEGER,
    MATRIKKELENHETID INTEGER,
    HUSNR            INTEGER,
    BOKSTAV          VARCHAR(2),
    UNDERNR          INTEGER
);

CREATE TABLE GATE (
    ID       INTEGER,
    GATENAVN VARCHAR(100),
    GATENR   INTEGER
);

CREATE TABLE MATRIKKELENHET (
    ID        INTEGER,
    KOMMUNEID INTEGER,
    GARDSNR   INTEGER,
    BRUKSNR   INTEGER
);

-- Kretser; CLASS = 'Postkrets' for postnummer (KRETSNR) og poststed (KRETSNAVN)
CREATE TABLE KRETS (
    ID        INTEGER,
    KRETSNR   INTEGER,
    KRETSNAVN VARCHAR(100),
    CLASS     VARCHAR(40)
);

CREATE TABLE KRETSERFORADRESSE (
    ADRESSEID INTEGER,
    KRETSID   INTEGER
);

-- Statuskodene som leses: IG, MB, FA, TB
CREATE TABLE BYGNINGSTATUSHISTORIKK (
    BYGGID            INTEGER,
    BYGNINGSTATUSKODE VARCHAR(2),
    DATO              DATE
);

CREATE TABLE TINGLYSTEIERFORHOLD (
    MATRIKKELENHETID INTEGER,
    EIERID           INTEGER
);

CREATE TABLE IKKETINGLYSTEIERFORHOLD (
    MATRIKKELENHETID INTEGER,
    EIERID           INTEGER
);

CREATE TABLE PERSON (
    ID                INTEGER,
    NAVN              VARCHAR(200),
    POSTADRESSELINJE1 VARCHAR(100),
    POSTADRESSELINJE2 VARCHAR(100),
    POSTADRESSELINJE3 VARCHAR(100),
    POSTPOSTKRETSID   INTEGER
);
