/*
 * Describes a database schema as data for the system given in DBSys and executes nothing itself.
 * DefinerDatabaseTabeller fills four out lists: drop statements, table specs, trigger statements
 * and index specs. Each table or index is a clsDBSpec whose Spec text is built from column names,
 * the type text DBTyp returns for a logical type name, and constraint text from ColConstraints and
 * TabConstraints. Lookup tables come first, each with fixed code rows in DataValues. The data
 * tables that reference them follow, then two triggers that check Lydveg rows against other
 * tables, then indexes on foreign-key columns.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
    #region Class clsDatabase

    public partial class clsDatabase
    {

        #region subs DefinerDatabaseTabeller

        /// <summary>
        /// Each of the four lists gets a different kind of Spec. In DBTables, Spec is only the
        /// column list of a table. In DBIndexs, it is a table name followed by a column in
        /// parentheses. In DBStoPro, it is a complete statement. DropSQL holds plain statements
        /// rather than specs. DBSys changes only the text returned by DBTyp, ColConstraints and
        /// TabConstraints. The literal SQL written here is the same for every DBSys, including the
        /// drop statements and the trigger skeletons.
        /// </summary>
        private static void DefinerDatabaseTabeller(enDBSystem DBSys, out List<clsDBSpec> DBTables, out List<clsDBSpec> DBIndexs, out List<clsDBSpec> DBStoPro, out List<string> DropSQL)
        {
            // An out parameter must be assigned before the method returns. Assigning all four
            // first means each list exists before anything is added to it.
            DBTables = new List<clsDBSpec>();
            DBIndexs = new List<clsDBSpec>();
            DBStoPro = new List<clsDBSpec>();
            DropSQL = new List<string>();

            // Each drop uses cascade constraints, which in Oracle also removes foreign keys in
            // other tables that point at the dropped table. The statements therefore work in this
            // order, even though lookup tables such as BRUKSKATEGORI come before the tables that
            // reference them. Purge removes the table outright instead of keeping it in the
            // recycle bin. The names are upper case and unquoted, so they match the mixed-case
            // names in the create specs below.
            DropSQL.Add("drop table BRUKSKATEGORI cascade  constraints purge");
            DropSQL.Add("drop table SPEKTERTYPE cascade  constraints purge");
            DropSQL.Add("drop table ELEMENTKATEGORI cascade  constraints purge");
            DropSQL.Add("drop table BILDETYPE cascade  constraints purge");
            DropSQL.Add("drop table BILDEKLASSE cascade  constraints purge");
            DropSQL.Add("drop table FASADEREFLEKSJONTYPE cascade  constraints purge");
            DropSQL.Add("drop table HIMMELRETNING cascade  constraints purge");
            DropSQL.Add("drop table JUSTERINGSTYPE cascade  constraints purge");
            DropSQL.Add("drop table KVALITET cascade  constraints purge");
            DropSQL.Add("drop table PARAMETERTYPE cascade  constraints purge");
            DropSQL.Add("drop table PARAMETERTYPELISTE cascade  constraints purge");
            DropSQL.Add("drop table PARAMETERTYPETILHORIGHET cascade  constraints purge");
            DropSQL.Add("drop table SITUASJON cascade  constraints purge");
            DropSQL.Add("drop table KILDE cascade  constraints purge");
            DropSQL.Add("drop table PERSON cascade  constraints purge");
            DropSQL.Add("drop table BYGNING cascade  constraints purge");
            DropSQL.Add("drop table BYGNINGSELEMENT cascade  constraints purge");
            DropSQL.Add("drop table KILDEJUSTERING cascade  constraints purge");
            DropSQL.Add("drop table JUSTERINGSPARAMETER cascade  constraints purge");
            DropSQL.Add("drop table TILTAK cascade  constraints purge");
            DropSQL.Add("drop table SITUASJONSKOSTNAD cascade  constraints purge");
            DropSQL.Add("drop table TILTAKSTYPE cascade  constraints purge");
            DropSQL.Add("drop table SAMMENDRAG cascade  constraints purge");
            DropSQL.Add("drop table SAMMENDRAGK cascade  constraints purge");
            DropSQL.Add("drop table BRUKSENHET cascade  constraints purge");
            DropSQL.Add("drop table ROM cascade  constraints purge");
            DropSQL.Add("drop table ROMSITUASJON cascade  constraints purge");
            DropSQL.Add("drop table STOYINNE cascade  constraints purge");
            DropSQL.Add("drop table FASADEPUNKT cascade  constraints purge");
            DropSQL.Add("drop table STED cascade  constraints purge");
            DropSQL.Add("drop table UTESITUASJON cascade  constraints purge");
            DropSQL.Add("drop table BEREGNINGSPARAMETER cascade  constraints purge");
            DropSQL.Add("drop table STOY cascade  constraints purge");
            DropSQL.Add("drop table SPEKTER cascade  constraints purge");
            DropSQL.Add("drop table STOYNIVA cascade  constraints purge");
            DropSQL.Add("drop table BILDE cascade  constraints purge");
            DropSQL.Add("drop table LYDVEG cascade  constraints purge");
            DropSQL.Add("drop table KILDEUTVALGPARAMETER cascade  constraints purge");
            DropSQL.Add("drop table METADATA cascade  constraints purge");

            // A single clsDBSpec variable is reused for every table and index. Each block creates
            // a new instance before setting Spec, so entries already added are not changed by
            // later blocks. Any table named in a references clause is added to DBTables before the
            // table that names it. For example, Bygning comes before Bygningselement, Tiltak
            // before Situasjonskostnad, and Parametertype before Metadata. The list can therefore
            // be created front to back. A new table must go after every table it references.
            clsDBSpec tab;
            #region Brukskategori (static)
            tab = new clsDBSpec("Brukskategori");
            // All the small lookup tables share this shape: a small integer code as primary key
            // and a short text. DBTyp is called with a logical type name and DBSys, and its result
            // is spliced in as the column type. The names used in this method are LiteTall,
            // KortTekst, StortTall, LangTekst, FriTekst, FlytTall, Guid and Blob.
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Each DataValues entry is one row, written as a comma-separated SQL value list in
            // column order. The entry " 0,'Ukjent'" gives kode 0 and verdi Ukjent. Leading blanks
            // only align the source. Codes jump from 3 to 98 and 99, so they are not a contiguous
            // range and cannot be used as positions in an array.
            tab.DataValues = new string[]{" 0,'Ukjent'",
                                          " 1,'Bolig'",
                                          " 2,'Skole/Barnehage'",
                                          " 3,'Sykehus/Eldreinstitusjon'",
                                          "98,'Ikke støyfølsom'",
                                          "99,'Annen støyfølsom'"};
            DBTables.Add(tab);
            #endregion
            #region spekterType (static)
            tab = new clsDBSpec("Spektertype");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Spekter.spektertype references this table, so every spectrum row must carry one of
            // these three codes: 0 for Leq, 1 for LAmax or 2 for R.
            tab.DataValues = new string[]{"0,'Leq'",
                                          "1,'LAmax'",
                                          "2,'R'"};
            DBTables.Add(tab);
            #endregion
            #region bildetype (static)
            tab = new clsDBSpec("Bildetype");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Bilde.bildetype is checked against these codes. Codes 0 to 7 run without gaps and 99
            // is the catch-all, so a new format could take 8 without touching existing rows.
            tab.DataValues = new string[]{" 0,'JPEG'",
                                          " 1,'GIF'",
                                          " 2,'PNG'",
                                          " 3,'BMP'",
                                          " 4,'TIFF'",
                                          " 5,'WMF'",
                                          " 6,'EMF'",
                                          " 7,'EXIF'",
                                          "99,'Annet'"};
            DBTables.Add(tab);
            #endregion
            #region bildeklasse (static)
            tab = new clsDBSpec("Bildeklasse");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Bilde.bildeklasse references these codes. As in the other lookup tables, 0 means
            // unknown and 99 means other.
            tab.DataValues = new string[]{" 0,'Ukjent'",
                                          " 1,'Tegning'",
                                          " 2,'Foto'",
                                          " 3,'Kart'",
                                          " 4,'Utendørs situasjon'",
                                          " 5,'Uteplass'",
                                          " 6,'Utendørs skjerming'",
                                          "99,'Annet'"};
            DBTables.Add(tab);
            #endregion
            #region fasadeRefleksjonType (static)
            // Fasadepunkt references this table as FasaderefleksjonType, with different capitals.
            // Unquoted identifiers are not case-sensitive, so the names still match.
            tab = new clsDBSpec("Fasaderefleksjontype");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // These codes say where a facade level applies: on the wall, 2 m in front of it, or in
            // free field. Code 0 means unknown and 99 means other.
            tab.DataValues = new string[]{" 0,'Ukjent'",
                                          " 1,'På Veggen'",
                                          " 2,'2m Foran'",
                                          " 3,'Frittfelt'",
                                          "99,'Annet'"};
            DBTables.Add(tab);
            #endregion
            #region himmelRetning (static)
            tab = new clsDBSpec("Himmelretning");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Fasadepunkt.fasaderetning is checked against these codes. Directions run clockwise
            // in 45-degree steps, from 1 for north to 8 for north-west, with 0 for unknown. A
            // facade facing south-east is stored as 4.
            tab.DataValues = new string[]{"0,'Ukjent'",
                                          "1,'N'",
                                          "2,'NE'",
                                          "3,'E'",
                                          "4,'SE'",
                                          "5,'S'",
                                          "6,'SW'",
                                          "7,'W'",
                                          "8,'NW'"};
            DBTables.Add(tab);
            #endregion
            #region justeringsType (static)
            tab = new clsDBSpec("Justeringstype");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Justeringsparameter.justeringstype references these three codes. This table only
            // names the kinds of adjustment; it does not define how a relative, percentage or
            // absolute value is applied.
            tab.DataValues = new string[]{"0,'relativ'",
                                          "1,'prosent'",
                                          "2,'absolutt'"};
            DBTables.Add(tab);
            #endregion
            #region kvalitet (static)
            tab = new clsDBSpec("Kvalitet");
            tab.Spec = "kode " + DBTyp("LiteTall", DBSys) + " primary key, verdi " + DBTyp("KortTekst", DBSys);
            // Fasadepunkt.kvalitet is checked against these codes, which rise from 1 for low to 3
            // for high, with 0 for unknown.
            tab.DataValues = new string[]{"0,'Ukjent'",
                                          "1,'Lav'",
                                          "2,'Middels'",
                                          "3,'Høy'"};
            DBTables.Add(tab);
            #endregion

            #region parameterType (static)
            tab = new clsDBSpec("Parametertype");
            // Parametertype uses a large integer key because its ids run to five digits and
            // include negative values. Many tables reference it: Justeringsparameter, Tiltakstype,
            // Beregningsparameter, Stoyniva, Kildeutvalgparameter, ParametertypeTilhorighet and
            // Metadata.
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, parameternavn " + DBTyp("KortTekst", DBSys) + ", parameterbeskrivelse " + DBTyp("LangTekst", DBSys) + ", maleenhet " + DBTyp("KortTekst", DBSys);
            // Ids fall into ranges that the link table below assigns to lists. Ids 0, 1, 2 and 9
            // go to the kildeutvalg lists. Ids 1000 to 1008 go to Kilde_veg, 1100 and 1101 to
            // Kilde_jernbane, 1200 to Kilde_fly and 1500 to Kilde_skytebane. The 10000 range goes
            // to list 100 and the 11000 range to list 110. The negative ids -9999 and -9998 must
            // exist before Metadata is filled, because its seed rows reference them. Ids are
            // written as quoted text, so each insert relies on the database converting, for
            // example, '1000' to the numeric id column.
            tab.DataValues = new string[]{"'-9999','DatabaseVerM',  'Hoved-versjonsnummer for database',''",
                                          "'-9998','DatabaseVerS',  'Under-versjonsnummer for database',''",
                                          "    '0','Referanselenke','ID/Referanse til veglenke',        ''",
                                          "    '1','Banenummer',    'ID til jernbanestrekning',         ''",
                                          "    '2','FLTkode',       'Kategori flyging',                 ''",
                                          "    '9','ReferanseID',   'Generell ID/referanse for kilden', ''",
                                          " '1000', 'ÅDT',          'Årsdøgntrafikk',                     ''",
                                          " '1001', 'Kveldandel',   'Andel på kveld',                     '%'",
                                          " '1002', 'Nattandel',    'Andel på natt',                      '%'",
                                          " '1003', 'Middelandel',  'Andel med middels tunge kjøretøy',   '%'",
                                          " '1004', 'Tungandel',    'Andel med tunge kjøretøy',           '%'",
                                          " '1005', 'Hastighet',    'Skiltet hastighet',                  'km/h'",
                                          " '1006', 'Dekketype',    'Type dekke på vegen',                ''",
                                          " '1007', 'Grunnlagår',   'År for beregningsgrunnlag',          ''",
                                          " '1008', 'Prognoseår',   'År som parameterverdier gjelder for',''",
                                          " '1100', 'Løpemeter',    'Antall togløpemeter per døgn',       'm'",
                                          " '1101', 'Godsandel',    'Andel av trafikk med godstog',       '%'",
                                          " '1200', 'Bevegelser',   'Antall bevegelser',                  ''",
                                          " '1500', 'Skudd',        'Antall skudd',                       ''",
                                          " '9980', 'Type',         'Type kilde',                         ''",
                                          " '9990', 'Timer',        'Antall timer',                       'h'",
                                          " '9999', 'Mengde',       'Generell mengde',                    ''",
                                          "'10000', 'Lden',         'A-veid ekvivalentnivå for dag-kveld-natt',         'dBA'",
                                          "'10001', 'L5A',          'A-veid nivå som overskrides av 5% av hendelsene',  'dBA'",
                                          "'10002', 'Lnight',       'A-veid ekvivalentnivå for natt',                   'dBA'",
                                          "'10003', 'Lmax,night',   'Maksimalt A-veid nivå på natt',                    'dBA'",
                                          "'10004', 'Lmax',         'Maksimalt A-veid nivå',                            'dBA'",
                                          "'10005', 'Leq',          'A-veid døgnekvivalentnivå',                        'dBA'",
                                          "'10006', 'NA45',         'Antall hendelser på natt med maksnivå over 45 dB', ''",
                                          "'10007', 'Rw',           'Veid lydreduksjonstall',                           'dB'",
                                          "'10008', 'RA',           'Lydreduksjonstall for vegtrafikk',                 'dB'",
                                          "'11000', 'IsolUte',      'Etterisolering utvendig',  ''",
                                          "'11001', 'IsolInne',     'Etterisolering innvendig', ''",
                                          "'11002', 'Vindu',        'Skifte vindu',             ''",
                                          "'11003', 'Ventil',       'Skifte ventil',            ''",
                                          "'11004', 'BalVent',      'Balansert ventilasjon',    ''",
                                          "'11005', 'LokSkjerm',    'Lokal støyskjerm',         ''",
                                          "'11006', 'VegSkjerm',    'Støyskjerm ved veg',       ''",
                                          "'11007', 'Voll',         'Voll',                     ''",
                                          "'11008', 'TrafReg',      'Trafikkregulering',        ''",
                                          "'11009', 'Vegdekke',     'Støysvakt vegdekke',       ''",
                                          "'11010', 'Uteplass',     'Uteplass',                 ''"};
            DBTables.Add(tab);
            #endregion

            #region parameterTypeGruppe (static)
            tab = new clsDBSpec("Parametertypeliste");
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, navn " + DBTyp("KortTekst", DBSys) + ", beskrivelse " + DBTyp("LangTekst", DBSys);
            // The id encodes two things. The tens digit picks the source category: 0 for Veg, 10
            // for Jernbane, 20 for Fly, and so on up to 90 for Annet. The units digit picks the
            // role: 0 for kildeutvalg, 1 for kilde and 2 for justering. List 52, for example,
            // holds the adjustment parameters for Skytebane. Ids 100 and 110 fall outside this
            // scheme and group the noise units and the measures. Kilde and Stoy reference ids in
            // this table.
            tab.DataValues = new string[]{"  '0', 'Kildeutvalg_veg',       'Parametere for å beskrive et kildeutvalg (for Veg)'",
                                          "  '1', 'Kilde_veg',             'Parametere for å beskrive en kilde (for Veg)'",
                                          "  '2', 'Justering_veg',         'Parametere for å beskrive en kildejustering (for Veg)'",
                                          " '10', 'Kildeutvalg_jernbane',  'Parametere for å beskrive et kildeutvalg (for Jernbane)'",
                                          " '11', 'Kilde_jernbane',        'Parametere for å beskrive en kilde (for Jernbane)'",
                                          " '12', 'Justering_jernbane',    'Parametere for å beskrive en kildejustering (for Jernbane)'",
                                          " '20', 'Kildeutvalg_fly',       'Parametere for å beskrive et kildeutvalg (for Fly)'",
                                          " '21', 'Kilde_fly',             'Parametere for å beskrive en kilde (for Fly)'",
                                          " '22', 'Justering_fly',         'Parametere for å beskrive en kildejustering (for Fly)'",
                                          " '30', 'Kildeutvalg_industri',  'Parametere for å beskrive et kildeutvalg (for Industri)'",
                                          " '31', 'Kilde_industri',        'Parametere for å beskrive en kilde (for Industri)'",
                                          " '32', 'Justering_industri',    'Parametere for å beskrive en kildejustering (for Industri)'",
                                          " '40', 'Kildeutvalg_terminal',  'Parametere for å beskrive et kildeutvalg (for Terminal/Havn)'",
                                          " '41', 'Kilde_terminal',        'Parametere for å beskrive en kilde (for Terminal/Havn)'",
                                          " '42', 'Justering_terminal',    'Parametere for å beskrive en kildejustering (for Terminal/Havn)'",
                                          " '50', 'Kildeutvalg_skytebane', 'Parametere for å beskrive et kildeutvalg (for Skytebane)'",
                                          " '51', 'Kilde_skytebane',       'Parametere for å beskrive en kilde (for Skytebane)'",
                                          " '52', 'Justering_skytebane',   'Parametere for å beskrive en kildejustering (for Skytebane)'",
                                          " '60', 'Kildeutvalg_motorsport','Parametere for å beskrive et kildeutvalg (for Motorsport)'",
                                          " '61', 'Kilde_motorsport',      'Parametere for å beskrive en kilde (for Motorsport)'",
                                          " '62', 'Justering_motorsport',  'Parametere for å beskrive en kildejustering (for Motorsport)'",
                                          " '70', 'Kildeutvalg_vindturbin','Parametere for å beskrive et kildeutvalg (for Vindturbin)'",
                                          " '71', 'Kilde_vindturbin',      'Parametere for å beskrive en kilde (for Vindturbin)'",
                                          " '72', 'Justering_vindturbin',  'Parametere for å beskrive en kildejustering (for Vindturbin)'",
                                          " '80', 'Kildeutvalg_anlegg',    'Parametere for å beskrive et kildeutvalg (for Anlegg)'",
                                          " '81', 'Kilde_anlegg',          'Parametere for å beskrive en kilde (for Anlegg)'",
                                          " '82', 'Justering_anlegg',      'Parametere for å beskrive en kildejustering (for Anlegg)'",
                                          " '90', 'Kildeutvalg_annet',     'Parametere for å beskrive et kildeutvalg (for Annet)'",
                                          " '91', 'Kilde_annet',           'Parametere for å beskrive en kilde (for Annet)'",
                                          " '92', 'Justering_annet',       'Parametere for å beskrive en kildejustering (for Annet)'",
                                          "'100', 'Støyenheter',           'Lovlige støyenheter'",
                                          "'110', 'Tiltak',                'Lovlige tiltak, utendørs og innendørs'"};
            DBTables.Add(tab);
            #endregion
            #region parameterTypeTilhørighet (static)
            tab = new clsDBSpec("ParametertypeTilhorighet");
            // This link table puts one parameter type into one list per row. Only the
            // parametertype column has a foreign key. The parametertypeliste column is a plain
            // number, so the database does not reject a row that names a list id which does not
            // exist.
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, parametertypeliste " + DBTyp("StortTall", DBSys) + ", parametertype " + DBTyp("StortTall", DBSys) + " constraint fk_pt_Parametertype references Parametertype";
            // Row ids follow the list they belong to. Kildeutvalg rows use 0 to 9, kilde rows use
            // 1000 plus 100 times the category, and justering rows use 2000 plus 100 times the
            // category. Rows for lists 100 and 110 reuse the parameter type id. For example, row
            // '1102','11','1001' puts Kveldandel into list 11, Kilde_jernbane. Lists 31 to 91 and
            // 32 to 92 share the same five types: 9990, 9999, 9980, 1001 and 1002. Lists 51 and 52
            // also get 1500.
            tab.DataValues = new string[]{" '0',  '0', '0'",
                                          " '1', '10', '1'",
                                          " '2', '20', '2'",
                                          " '3', '30', '9'",
                                          " '4', '40', '9'",
                                          " '5', '50', '9'",
                                          " '6', '60', '9'",
                                          " '7', '70', '9'",
                                          " '8', '80', '9'",
                                          " '9', '90', '9'",
                                          " '1000',   '1', '1000'",
                                          " '1001',   '1', '1001'",
                                          " '1002',   '1', '1002'",
                                          " '1003',   '1', '1003'",
                                          " '1004',   '1', '1004'",
                                          " '1005',   '1', '1005'",
                                          " '1006',   '1', '1006'",
                                          " '1007',   '1', '1007'",
                                          " '1008',   '1', '1008'",
                                          " '1100',  '11', '1100'",
                                          " '1101',  '11', '1101'",
                                          " '1102',  '11', '1001'",
                                          " '1103',  '11', '1002'",
                                          " '1200',  '21', '1200'",
                                          " '1201',  '21', '1001'",
                                          " '1202',  '21', '1002'",
                                          " '1300',  '31', '9990'",
                                          " '1301',  '31', '9999'",
                                          " '1302',  '31', '9980'",
                                          " '1303',  '31', '1001'",
                                          " '1304',  '31', '1002'",
                                          " '1400',  '41', '9990'",
                                          " '1401',  '41', '9999'",
                                          " '1402',  '41', '9980'",
                                          " '1403',  '41', '1001'",
                                          " '1404',  '41', '1002'",
                                          " '1500',  '51', '1500'",
                                          " '1501',  '51', '9990'",
                                          " '1502',  '51', '9999'",
                                          " '1503',  '51', '9980'",
                                          " '1504',  '51', '1001'",
                                          " '1505',  '51', '1002'",
                                          " '1600',  '61', '9990'",
                                          " '1601',  '61', '9999'",
                                          " '1602',  '61', '9980'",
                                          " '1603',  '61', '1001'",
                                          " '1604',  '61', '1002'",
                                          " '1700',  '71', '9990'",
                                          " '1701',  '71', '9999'",
                                          " '1702',  '71', '9980'",
                                          " '1703',  '71', '1001'",
                                          " '1704',  '71', '1002'",
                                          " '1800',  '81', '9990'",
                                          " '1801',  '81', '9999'",
                                          " '1802',  '81', '9980'",
                                          " '1803',  '81', '1001'",
                                          " '1804',  '81', '1002'",
                                          " '1900',  '91', '9990'",
                                          " '1901',  '91', '9999'",
                                          " '1902',  '91', '9980'",
                                          " '1903',  '91', '1001'",
                                          " '1904',  '91', '1002'",
                                          " '2000',   '2', '1000'",
                                          " '2001',   '2', '1001'",
                                          " '2002',   '2', '1002'",
                                          " '2003',   '2', '1003'",
                                          " '2004',   '2', '1004'",
                                          " '2005',   '2', '1005'",
                                          " '2006',   '2', '1006'",
                                          " '2007',   '2', '1007'",
                                          " '2008',   '2', '1008'",
                                          " '2100',  '12', '1100'",
                                          " '2101',  '12', '1101'",
                                          " '2102',  '12', '1001'",
                                          " '2103',  '12', '1002'",
                                          " '2200',  '22', '1200'",
                                          " '2201',  '22', '1001'",
                                          " '2202',  '22', '1002'",
                                          " '2300',  '32', '9990'",
                                          " '2301',  '32', '9999'",
                                          " '2302',  '32', '9980'",
                                          " '2303',  '32', '1001'",
                                          " '2304',  '32', '1002'",
                                          " '2400',  '42', '9990'",
                                          " '2401',  '42', '9999'",
                                          " '2402',  '42', '9980'",
                                          " '2403',  '42', '1001'",
                                          " '2404',  '42', '1002'",
                                          " '2500',  '52', '1500'",
                                          " '2501',  '52', '9990'",
                                          " '2502',  '52', '9999'",
                                          " '2503',  '52', '9980'",
                                          " '2504',  '52', '1001'",
                                          " '2505',  '52', '1002'",
                                          " '2600',  '62', '9990'",
                                          " '2601',  '62', '9999'",
                                          " '2602',  '62', '9980'",
                                          " '2603',  '62', '1001'",
                                          " '2604',  '62', '1002'",
                                          " '2700',  '72', '9990'",
                                          " '2701',  '72', '9999'",
                                          " '2702',  '72', '9980'",
                                          " '2703',  '72', '1001'",
                                          " '2704',  '72', '1002'",
                                          " '2800',  '82', '9990'",
                                          " '2801',  '82', '9999'",
                                          " '2802',  '82', '9980'",
                                          " '2803',  '82', '1001'",
                                          " '2804',  '82', '1002'",
                                          " '2900',  '92', '9990'",
                                          " '2901',  '92', '9999'",
                                          " '2902',  '92', '9980'",
                                          " '2903',  '92', '1001'",
                                          " '2904',  '92', '1002'",
                                          "'10000', '100','10000'",
                                          "'10001', '100','10001'",
                                          "'10002', '100','10002'",
                                          "'10003', '100','10003'",
                                          "'10004', '100','10004'",
                                          "'10005', '100','10005'",
                                          "'10006', '100','10006'",
                                          "'10007', '100','10007'",
                                          "'10008', '100','10008'",
                                          "'11000', '110','11000'",
                                          "'11001', '110','11001'",
                                          "'11002', '110','11002'",
                                          "'11003', '110','11003'",
                                          "'11004', '110','11004'",
                                          "'11005', '110','11005'",
                                          "'11006', '110','11006'",
                                          "'11007', '110','11007'",
                                          "'11008', '110','11008'",
                                          "'11009', '110','11009'",
                                          "'11010', '110','11010'"};
            DBTables.Add(tab);
            #endregion

            #region situasjon (static)
            // Kildejustering, Tiltak, Sammendrag, Romsituasjon and Utesituasjon all reference
            // Situasjon with constraint text asking for on delete cascade. Removing a situation
            // row therefore asks the database to remove every result stored for it.
            tab = new clsDBSpec("Situasjon");
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, navn " + DBTyp("KortTekst", DBSys) + ", beskrivelse " + DBTyp("LangTekst", DBSys) + ", ikkeInnestoy " + DBTyp("LiteTall", DBSys);
            // ikkeInnestoy is a small integer flag kept per situation. The seed rows set it to 1
            // only for the three EU mapping situations, and to 0 for Basis and the two measure
            // situations.
            tab.DataValues = new string[]{"0,'Basis','Basis situasjon','0'",
                                          "1,'Tiltak 1','Situasjon med tiltak 1','0'",
                                          "2,'Tiltak 2','Situasjon med tiltak 2','0'",
                                          "3,'EU 2012','Situasjon for EU-kartlegging 2012','1'",
                                          "4,'EU 2017','Situasjon for EU-kartlegging 2017','1'",
                                          "5,'EU 2022','Situasjon for EU-kartlegging 2022','1'"};
            DBTables.Add(tab);
            #endregion
            #region kilde (static)
            tab = new clsDBSpec("Kilde");
            // Each source category points at three Parametertypeliste rows: one for the parameters
            // of a source, one for its adjustments and one for a source selection. Constraint
            // names must be unique within the schema, so the three foreign keys use the prefixes
            // fk_k_, fk_kj_ and fk_ku_.
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, navn " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                        "kildeparametre " + DBTyp("StortTall", DBSys) + " constraint fk_k_Parametertypeliste references Parametertypeliste (id), \r\n" +
                        "justeringsparametre " + DBTyp("StortTall", DBSys) + " constraint fk_kj_Parametertypeliste references Parametertypeliste (id), \r\n" +
                        "kildeutvalgsparametre " + DBTyp("StortTall", DBSys) + " constraint fk_ku_Parametertypeliste references Parametertypeliste (id)";
            // The row for Veg links road sources to list 1 for source parameters, list 2 for
            // adjustments and list 0 for selection. Every row follows the pattern category times
            // 10 plus 1, plus 2 and plus 0. Jernbane, for example, gets 11, 12 and 10.
            tab.DataValues = new string[] {"0, 'Veg', 1, 2, 0",
                                           "1, 'Jernbane', 11, 12, 10",
                                           "2, 'Fly', 21, 22, 20",
                                           "3, 'Industri', 31, 32, 30",
                                           "4, 'Havn/Terminal', 41, 42, 40",
                                           "5, 'Skytebane', 51, 52, 50",
                                           "6, 'Motorsport', 61, 62, 60",
                                           "7, 'Vindturbin', 71, 72, 70",
                                           "8, 'Anlegg', 81, 82, 80",
                                           "9, 'Annet', 91, 92, 90"};
            DBTables.Add(tab);
            #endregion
            #region bygning definere
            tab = new clsDBSpec("Bygning");
            // Bygning has no seed rows. Unlike most data tables it uses a numeric id rather than a
            // Guid, so every column that refers to a building is StortTall. The two dates,
            // datoForBygning and endretDen, are stored as short text, so their format is set by
            // whatever writes them, not by the schema.
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, kommune " + DBTyp("StortTall", DBSys) + ", gardsnummer " + DBTyp("StortTall", DBSys) + ", bruksnummer " + DBTyp("StortTall", DBSys) + ", bygningstype " + DBTyp("StortTall", DBSys) + ", \r\n" +
                       "adresse " + DBTyp("LangTekst", DBSys) + ", beskrivelse " + DBTyp("FriTekst", DBSys) + ", kommentarer " + DBTyp("FriTekst", DBSys) + ", antallEtasjer " + DBTyp("StortTall", DBSys) + ", \r\n" +
                       "datoForBygning " + DBTyp("KortTekst", DBSys) + ", kodeForHistorikk " + DBTyp("KortTekst", DBSys) + ", fasadedetaljeringsniva " + DBTyp("StortTall", DBSys) + ", posE " + DBTyp("FlytTall", DBSys) + ", posN " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "endretAv " + DBTyp("KortTekst", DBSys) + ", endretDen " + DBTyp("KortTekst", DBSys);
            DBTables.Add(tab);
            #endregion
            #region bygningselement definere
            tab = new clsDBSpec("Bygningselement");
            // ColConstraints receives DBSys, the main constraint clause and the update clause, and
            // its result follows the column type directly. The comma before the next column comes
            // only through the last argument, ', ' here. Where a column ends the list, '' is
            // passed instead, as for situasjon in Kildejustering. The '\r\n' pieces only split the
            // generated text into lines.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, konstruksjonsid " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                       "bygning " + DBTyp("StortTall", DBSys) +
                         ColConstraints(DBSys, "constraint fk_be_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "dato " + DBTyp("KortTekst", DBSys) + ", kategori " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                       "kortnavn " + DBTyp("KortTekst", DBSys) + ", opprinnelse " + DBTyp("LangTekst", DBSys) + ", beskrivelse " + DBTyp("FriTekst", DBSys);
            DBTables.Add(tab);
            #endregion
            #region kildeJustering
            tab = new clsDBSpec("Kildejustering");
            // An adjustment row is tied to one building, one source and one situation. Cascading
            // deletes are requested on all three links, so removing any of them removes the
            // adjustment and, through Justeringsparameter, its parameters.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_kj_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "kilde " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_kj_Kilde references Kilde (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "situasjon " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_kj_Situasjon references Situasjon (id) on delete cascade", "on update cascade", "");
            DBTables.Add(tab);
            #endregion
            #region justeringsParameter
            tab = new clsDBSpec("Justeringsparameter");
            // Each parameter row stores its value in one of three columns: ivalue for numbers,
            // svalue for text, bvalue for binary data. Typ names the Parametertype.
            // Beregningsparameter and Kildeutvalgparameter use the same layout. justeringstype
            // references Justeringstype without a column list, which in SQL means its primary key,
            // kode.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, kildejustering " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_jp_Kildejustering references Kildejustering (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "justeringstype " + DBTyp("LiteTall", DBSys) + " constraint fk_jp_Justeringstype references Justeringstype, \r\n" +
                       "ivalue " + DBTyp("FlytTall", DBSys) + ", svalue " + DBTyp("LangTekst", DBSys) + ", bvalue " + DBTyp("Blob", DBSys) + ", typ " + DBTyp("StortTall", DBSys) + "  constraint fk_jp_Parametertype references Parametertype (id)";
            DBTables.Add(tab);
            #endregion
            #region tiltak
            tab = new clsDBSpec("Tiltak");
            // A measure belongs to one building and one situation. prognosear is numeric, while
            // the three date columns are text. Situasjonskostnad and Tiltakstype refer to Tiltak
            // by Guid, so deleting a measure requests removal of its cost lines and type rows.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_tt_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "situasjon " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_tt_situasjon references Situasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "beskrivelse " + DBTyp("FriTekst", DBSys) + ", origBeregningsdato " + DBTyp("KortTekst", DBSys) + ", justBeregningsdato " + DBTyp("KortTekst", DBSys) + ", tiltakdato " + DBTyp("KortTekst", DBSys) + ", prognosear " + DBTyp("StortTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Situasjonskostnad
            tab = new clsDBSpec("Situasjonskostnad");
            // Each cost line is a named item with an amount, and a measure may have many lines. No
            // constraint stops two lines with the same kostnadspost under one measure.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, tiltak " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sk_Tiltak references Tiltak (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "kostnadspost " + DBTyp("KortTekst", DBSys) + ", belop " + DBTyp("FlytTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region tiltakstype
            tab = new clsDBSpec("Tiltakstype");
            // There is one row per measure type attached to a Tiltak. typ points at Parametertype;
            // the seeded measure types are the 11000 range, grouped under list 110.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, tiltak " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ttt_Tiltak references Tiltak (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "typ " + DBTyp("StortTall", DBSys) + " constraint fk_ttt_Parametertype references Parametertype (id)";
            DBTables.Add(tab);
            #endregion
            #region Sammendrag
            tab = new clsDBSpec("Sammendrag");
            // One summary row is kept per building and situation. The Full and Red columns come in
            // matching pairs for Leq, Lnight, NA45 and Lmax. dominerendeBruk must be a
            // Brukskategori code. antallPersoner is floating-point while the other counts are
            // integers, so fractional person counts can be stored.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sd_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "situasjon " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sd_situasjon references Situasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "antallBruksenheter " + DBTyp("StortTall", DBSys) + ", antallPersoner " + DBTyp("FlytTall", DBSys) + ", antallRom " + DBTyp("StortTall", DBSys) + ", antallBoenheter " + DBTyp("StortTall", DBSys) + ", dominerendeBruk " + DBTyp("LiteTall", DBSys) + " constraint fk_sd_domBruk references Brukskategori, \r\n" +
                       "harTiltak " + DBTyp("LiteTall", DBSys) + ", maxLeqInneFull " + DBTyp("FlytTall", DBSys) + ", maxLnightInneFull " + DBTyp("FlytTall", DBSys) + ", maxNA45InneFull " + DBTyp("FlytTall", DBSys) + ", maxLmaxInneFull " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "maxLeqInneRed " + DBTyp("FlytTall", DBSys) + ", maxLnightInneRed " + DBTyp("FlytTall", DBSys) + ", maxNA45InneRed " + DBTyp("FlytTall", DBSys) + ", maxLmaxInneRed " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "PSP " + DBTyp("FlytTall", DBSys) + ", SPI " + DBTyp("FlytTall", DBSys) + ", sumKostnader " + DBTyp("FlytTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region SammendragKilde
            tab = new clsDBSpec("SammendragK");
            // This is a per-source breakdown of a Sammendrag row, linked to both the summary and
            // the source. It repeats the indoor max pairs of Sammendrag. It adds outdoor maxima
            // and minima, the highest facade point, and road traffic inputs: ADT, time-of-day and
            // vehicle shares, years, speed and surface. koblingsID is text, while koblingsIDFrom
            // and koblingsIDTo are floating-point.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, sammendrag " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sdk_Sammendrag references Sammendrag (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "kilde " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sdk_Kilde references Kilde (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "fasadedemping " + DBTyp("FlytTall", DBSys) + ", koblingsID " + DBTyp("LangTekst", DBSys) + ", koblingsIDFrom " + DBTyp("FlytTall", DBSys) + ", koblingsIDTo " + DBTyp("FlytTall", DBSys) + ", stilleSide " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                       "maxLdenUte " + DBTyp("FlytTall", DBSys) + ", maxLeqUte " + DBTyp("FlytTall", DBSys) + ", maxLnightUte " + DBTyp("FlytTall", DBSys) + ", maxL5AUte " + DBTyp("FlytTall", DBSys) + ", maxLmaxUte " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "minLdenUte " + DBTyp("FlytTall", DBSys) + ", minLeqUte " + DBTyp("FlytTall", DBSys) + ", minL5AUte " + DBTyp("FlytTall", DBSys) + ", maxFPHoyde " + DBTyp("FlytTall", DBSys) + ", ADT " + DBTyp("FlytTall", DBSys) + ", andelKveld " + DBTyp("FlytTall", DBSys) + ", andelNatt " + DBTyp("FlytTall", DBSys) + ", andelMiddel " + DBTyp("FlytTall", DBSys) + ", andelTung " + DBTyp("FlytTall", DBSys) + ", grunnlagAr " + DBTyp("StortTall", DBSys) + ", prognoseAr " + DBTyp("StortTall", DBSys) + ", hastighet " + DBTyp("FlytTall", DBSys) + ", dekketype " + DBTyp("KortTekst", DBSys) + ", maxLeqInneFull " + DBTyp("FlytTall", DBSys) + ", maxLnightInneFull " + DBTyp("FlytTall", DBSys) + ", maxNA45InneFull " + DBTyp("FlytTall", DBSys) + ", maxLmaxInneFull " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "maxLeqInneRed " + DBTyp("FlytTall", DBSys) + ", maxLnightInneRed " + DBTyp("FlytTall", DBSys) + ", maxNA45InneRed " + DBTyp("FlytTall", DBSys) + ", maxLmaxInneRed " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                       "SPI " + DBTyp("FlytTall", DBSys) + ", PSP " + DBTyp("FlytTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Bruksenhet
            tab = new clsDBSpec("Bruksenhet");
            // brukskategori is checked against Brukskategori, so only 0, 1, 2, 3, 98 and 99 are
            // accepted. The owner and contact columns are unconstrained text. representerer,
            // representererAnt and autogenerert are numbers whose meaning the schema does not
            // define.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_br_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "bruksenhetsnummer " + DBTyp("KortTekst", DBSys) + ", brukskategori " + DBTyp("LiteTall", DBSys) + " constraint fk_br_Brukskategori references Brukskategori, \r\n" +
                       "representerer " + DBTyp("LiteTall", DBSys) + ", representererAnt " + DBTyp("StortTall", DBSys) + ", autogenerert " + DBTyp("LiteTall", DBSys) + ", eiernavn " + DBTyp("FriTekst", DBSys) + ", eieradresse " + DBTyp("FriTekst", DBSys) + ", eiertelefon " + DBTyp("LangTekst", DBSys) + ", eiereMail " + DBTyp("LangTekst", DBSys) + ", kontaktnavn " + DBTyp("LangTekst", DBSys) + ", kontaktadresse " + DBTyp("LangTekst", DBSys) + ", kontakttelefon " + DBTyp("LangTekst", DBSys) + ", kontakteMail " + DBTyp("LangTekst", DBSys) + ", antallPersoner " + DBTyp("FlytTall", DBSys) + ", etasje " + DBTyp("StortTall", DBSys) + ", referanse " + DBTyp("LangTekst", DBSys) + ", beskrivelse " + DBTyp("FriTekst", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Rom
            tab = new clsDBSpec("Rom");
            // The unique pair (bruksenhet, navn) lets two units each have a room called Stue, but
            // rejects a second Stue within one unit. The same cons variable is later overwritten
            // with the check constraints of Sted, Stoy and Bilde.
            string cons = "constraint uni_rom_bru_navn unique(bruksenhet,navn)";
            // TabConstraints places cons after the last column, with ', \r\n' passed as the
            // separator before it. The volum column therefore ends without its own comma.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, navn " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                        "bruksenhet " + DBTyp("Guid", DBSys) +
                         ColConstraints(DBSys, "constraint fk_rom_Bruksenhet references Bruksenhet (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "beskrivelse " + DBTyp("FriTekst", DBSys) + ", etterklangstid " + DBTyp("FlytTall", DBSys) + ", volum " + DBTyp("FlytTall", DBSys) +
                             TabConstraints(", \r\n", DBSys, cons, "");
            DBTables.Add(tab);
            #endregion
            #region Romsituasjon
            // The foreign key on hovedkilde asks only for update cascade, with no delete action.
            // In SQL's default behaviour, a Kilde row still named as a main source blocks its own
            // deletion. The links to situation and room do cascade.
            tab = new clsDBSpec("Romsituasjon");
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, situasjon " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ris_Situasjon references Situasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "rom " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ris_Rom references Rom (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "beskrivelse " + DBTyp("FriTekst", DBSys) + ", opprinnelse " + DBTyp("LangTekst", DBSys) + ", hovedkilde " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ris_Kilde references Kilde (id)", "on update cascade", "");
            DBTables.Add(tab);
            #endregion
            #region StoyInne
            tab = new clsDBSpec("StoyInne");
            // Indoor noise is stored per source and room situation, with a numeric correction and
            // its reason. Lydveg rows point at this table. The triggers below read StoyInne.kilde
            // and follow romsituasjon up through Rom and Bruksenhet to the building.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, kilde  " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_si_Kilde references Kilde (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "romsituasjon " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_si_Romsituasjon references Romsituasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "innestoyKorreksjon " + DBTyp("FlytTall", DBSys) + ", innestoyKorreksjonArsak " + DBTyp("LangTekst", DBSys) +
                        ", melding " + DBTyp("LangTekst", DBSys);
            DBTables.Add(tab);
            #endregion stoyInne
            #region Fasadepunkt
            tab = new clsDBSpec("Fasadepunkt");
            // A facade point belongs to exactly one building and one source, so a point exposed to
            // two sources needs a row for each. Direction, reflection type and quality are checked
            // against the lookup tables above. The constraint name fk_Kvalitet has no table
            // prefix, so no other table may use that name.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, kilde " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_fp_Kilde references Kilde (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_fp_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "fasaderetning " + DBTyp("LiteTall", DBSys) + " constraint fk_fp_Himmelretning references Himmelretning, \r\n" +
                        "utvidetBeregningsgrunnlag " + DBTyp("Blob", DBSys) + ", fasaderefleksjon " + DBTyp("LiteTall", DBSys) + " constraint fk_fp_FasaderefleksjonType references FasaderefleksjonType, \r\n" +
                        "opprinnelse " + DBTyp("KortTekst", DBSys) + ", kvalitet " + DBTyp("LiteTall", DBSys) + " constraint fk_Kvalitet references Kvalitet";
            DBTables.Add(tab);
            #endregion
            #region Sted
            tab = new clsDBSpec("Sted");
            // A place needs either both coordinates or both kldRef and kldRefPos, and may have
            // both pairs. Setting posE and posN with kldRef null passes. Setting posE alone with
            // no kldRef pair fails the check.
            cons = "constraint chk_Sted check  ( (posE is not null and posN is not null) or (kldRef is not null and kldRefPos is not null ) )";
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, fasadepunkt " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_punkt_Fasadepunkt references Fasadepunkt (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "posE " + DBTyp("FlytTall", DBSys) + ", posN " + DBTyp("FlytTall", DBSys) + ", etasje " + DBTyp("KortTekst", DBSys) + ", h " + DBTyp("FlytTall", DBSys) + ", kldRef " + DBTyp("KortTekst", DBSys) + ", \r\n" +
                        "kldRefPos " + DBTyp("FlytTall", DBSys) + ", beskrivelse " + DBTyp("FriTekst", DBSys) + ", skissereferanse " + DBTyp("LangTekst", DBSys) +
                             TabConstraints(", \r\n", DBSys, cons, "");
            DBTables.Add(tab);
            #endregion
            #region Utesituasjon
            tab = new clsDBSpec("Utesituasjon");
            // An outdoor situation links a facade point to a situation and carries a correction
            // with its reason. Beregningsparameter and Stoy hang off it, so a delete here cascades
            // to both.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, situasjon " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_us_Situasjon references Situasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "fasadepunkt " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_us_Fasadepunkt references Fasadepunkt (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "utestoyKorreksjon " + DBTyp("FlytTall", DBSys) + ", utestoyKorreksjonArsak " + DBTyp("LangTekst", DBSys) + ", melding " + DBTyp("LangTekst", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Beregningsparameter
            tab = new clsDBSpec("Beregningsparameter");
            // Calculation parameters hang off one outdoor situation and use the ivalue, svalue and
            // bvalue layout typed by Parametertype. Nothing restricts which value column is filled
            // for a given typ.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, utesituasjon " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_bp_Utesituasjon references Utesituasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "ivalue " + DBTyp("FlytTall", DBSys) + ", svalue " + DBTyp("LangTekst", DBSys) + ", bvalue " + DBTyp("Blob", DBSys) + ", typ " + DBTyp("StortTall", DBSys) + "  constraint fk_bp_Parametertype references Parametertype (id)";
            DBTables.Add(tab);
            #endregion
            #region Støy
            tab = new clsDBSpec("Stoy");
            // Exactly one of utesituasjon and bygningselement must be set. Both set, or both null,
            // is rejected.
            cons = "constraint chk_Stoy check \r\n" +
                        " ( (utesituasjon is not null and bygningselement is null) \r\n" +
                        "or (utesituasjon is null and bygningselement is not null) )";
            // Both owner columns are unique, so each outdoor situation and each building element
            // has at most one Stoy row. Unique columns still accept many nulls, which this check
            // needs because one of the two columns is always null. lovligeMalenheterForStoy
            // references the key of Parametertypeliste.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, utesituasjon " + DBTyp("Guid", DBSys) + " unique" +
                        ColConstraints(DBSys, "constraint fk_stoy_Utesituation references Utesituasjon (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "bygningselement " + DBTyp("Guid", DBSys) + " unique" +
                        ColConstraints(DBSys, "constraint fk_stoy_Bygningselement references Bygningselement (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "lovligeMalenheterForStoy " + DBTyp("StortTall", DBSys) + " constraint fk_Parametertypeliste references Parametertypeliste" +
                        TabConstraints(", \r\n", DBSys, cons, "");
            DBTables.Add(tab);
            #endregion
            #region Spekter
            tab = new clsDBSpec("Spekter");
            // The 27 columns from f25 to f10k are the third-octave bands from 25 Hz to 10 kHz. An
            // underscore stands for the decimal point, so f31_5 is 31.5 Hz and f1_25k is 1.25 kHz.
            // One Stoy may have several spectra, told apart by spektertype.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, stoy " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sp_Stoy references Stoy (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "spektertype " + DBTyp("LiteTall", DBSys) + " constraint fk_stoy_Spektertype references Spektertype, \r\n" +
                        "beskrivelse " + DBTyp("FriTekst", DBSys) + ", f25 " + DBTyp("FlytTall", DBSys) + ", f31_5 " + DBTyp("FlytTall", DBSys) + ", f40 " + DBTyp("FlytTall", DBSys) + ", f50 " + DBTyp("FlytTall", DBSys) + ", f63 " + DBTyp("FlytTall", DBSys) + ", f80 " + DBTyp("FlytTall", DBSys) + ", f100 " + DBTyp("FlytTall", DBSys) + ", f125 " + DBTyp("FlytTall", DBSys) + ", f160 " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                        "f200 " + DBTyp("FlytTall", DBSys) + ", f250 " + DBTyp("FlytTall", DBSys) + ", f315 " + DBTyp("FlytTall", DBSys) + ", f400 " + DBTyp("FlytTall", DBSys) + ", f500 " + DBTyp("FlytTall", DBSys) + ", f630 " + DBTyp("FlytTall", DBSys) + ", f800 " + DBTyp("FlytTall", DBSys) + ", f1k " + DBTyp("FlytTall", DBSys) + ", f1_25k " + DBTyp("FlytTall", DBSys) + ", \r\n" +
                        "f1_6k " + DBTyp("FlytTall", DBSys) + ", f2k " + DBTyp("FlytTall", DBSys) + ", f2_5k " + DBTyp("FlytTall", DBSys) + ", f3_15k " + DBTyp("FlytTall", DBSys) + ", f4k " + DBTyp("FlytTall", DBSys) + ", f5k " + DBTyp("FlytTall", DBSys) + ", f6_3k " + DBTyp("FlytTall", DBSys) + ", f8k " + DBTyp("FlytTall", DBSys) + ", f10k " + DBTyp("FlytTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region StoyNiva
            tab = new clsDBSpec("Stoyniva");
            // Each level row gives one value for one Parametertype on a Stoy. Nothing prevents two
            // rows with the same typ under one Stoy.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, stoy " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_sn_Stoy references Stoy (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "typ " + DBTyp("StortTall", DBSys) + " constraint fk_sn_Parametertype references Parametertype (id), \r\n" +
                        "verdi " + DBTyp("FlytTall", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Bilde
            tab = new clsDBSpec("Bilde");
            // A picture must belong to exactly one of a building or a building element. Both null
            // fails the first part of the check, and both set fails the second part.
            cons = "constraint chk_Bilde check \r\n" +
                        "(   (bygning is not null or bygningselement is not null) \r\n" +
                        "and (bygning is null or bygningselement is null ) )";
            // bruksenhet is text here, not a foreign key to the Guid key of Bruksenhet, so its
            // value is not checked against that table. bygningselement is unique, so an element
            // has at most one picture, while a building may have many.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bildetype " + DBTyp("LiteTall", DBSys) + " constraint fk_b_btype references Bildetype, \r\n" +
                        "bildeklasse " + DBTyp("LiteTall", DBSys) + " constraint fk_b_bcls references Bildeklasse, \r\n" +
                        "bildedata " + DBTyp("Blob", DBSys) + ", beskrivelse " + DBTyp("LangTekst", DBSys) + ", bygning " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_b_Bygning references Bygning (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "bruksenhet " + DBTyp("LangTekst", DBSys) + ", bygningselement " + DBTyp("Guid", DBSys) + " unique" +
                        ColConstraints(DBSys, "constraint fk_b_Bygningselement references Bygningselement (id) on delete cascade", "on update cascade", "") +
                             TabConstraints(", \r\n", DBSys, cons, "");
            DBTables.Add(tab);
            #endregion
            #region Lydveg
            tab = new clsDBSpec("Lydveg");
            // A sound path joins one building element, one facade point and one indoor noise row,
            // and all three are required. A column constraint cannot look into other tables. The
            // two triggers below therefore check that all three belong to the same building, and
            // that the facade point and the indoor noise row share a source.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, bygningselement " + DBTyp("Guid", DBSys) + " not null" +
                        ColConstraints(DBSys, "constraint fk_lv_Bygningselement references Bygningselement (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "fasadepunkt " + DBTyp("Guid", DBSys) + " not null" +
                        ColConstraints(DBSys, "constraint fk_lv_Fasadepunkt references Fasadepunkt (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "stoyInne " + DBTyp("Guid", DBSys) + " not null" +
                        ColConstraints(DBSys, "constraint fk_lv_StoyInne references StoyInne(id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                       "areal " + DBTyp("FlytTall", DBSys) + ", beskrivelse " + DBTyp("FriTekst", DBSys) + ", refID " + DBTyp("StortTall", DBSys) + ", \r\n" +
                       "koblingID " + DBTyp("StortTall", DBSys) + ", tilleggsdemping " + DBTyp("FlytTall", DBSys) + ", årsakTilTillegg " + DBTyp("LangTekst", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Kildeutvalgsparametere
            tab = new clsDBSpec("Kildeutvalgparameter");
            // A source selection parameter links to a Justeringsparameter and a
            // Beregningsparameter, and cascades from both. Neither link is declared not null.
            tab.Spec = "id " + DBTyp("Guid", DBSys) + " primary key, justeringsparameter " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ku_Justeringsparameter references Justeringsparameter (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "beregningsparameter " + DBTyp("Guid", DBSys) +
                        ColConstraints(DBSys, "constraint fk_ku_Beregningsparameter references Beregningsparameter (id) on delete cascade", "on update cascade", ", ") + "\r\n" +
                        "parametertype " + DBTyp("StortTall", DBSys) + " constraint fk_ku_Parametertype references Parametertype (id), \r\n" +
                        "ivalue " + DBTyp("FlytTall", DBSys) + ", svalue " + DBTyp("LangTekst", DBSys) + ", bvalue " + DBTyp("Blob", DBSys);
            DBTables.Add(tab);
            #endregion
            #region Metadata
            tab = new clsDBSpec("Metadata");
            // The update argument is empty here, unlike every other ColConstraints call in this
            // method, so only the delete cascade is passed for this key.
            tab.Spec = "id " + DBTyp("StortTall", DBSys) + " primary key, parametertype " + DBTyp("StortTall", DBSys) +
                        ColConstraints(DBSys, "constraint fk_me_Parametertype references Parametertype (id) on delete cascade", "", ", ") + "\r\n" +
                        "ivalue " + DBTyp("FlytTall", DBSys) + ", svalue " + DBTyp("LangTekst", DBSys);
            // The two version rows are built from DBVerM and DBVerS at the time this method runs,
            // and use parametertype -9999 and -9998 seeded in Parametertype. If DBVerM is 3, the
            // first row reads 0,-9999,3,'DB_Hovedversjon', with the number landing in ivalue and
            // the text in svalue.
            tab.DataValues = new string[]{"0,-9999," + DBVerM.ToString() + ",'DB_Hovedversjon'",
                                          "1,-9998," + DBVerS.ToString() + ",'DB_Underversjon'"};
            DBTables.Add(tab);
            #endregion



            // Each trigger entry names the trigger in the constructor and holds the whole create
            // or replace statement in Spec. DBSys affects only the declared variable types inside
            // it.
            clsDBSpec trig;

            #region kontroller definisjoner

            #region TRI_CHK_LYDV_BYGNING
            // The trigger runs before every insert or update on Lydveg. It finds three buildings:
            // the building of the new facade point; the building of the new building element; and
            // the building reached from the new stoyInne through Romsituasjon, Rom and Bruksenhet.
            // It raises the user exception if they differ. In Oracle a select into that finds no
            // row raises NO_DATA_FOUND, which also stops the statement.
            trig = new clsDBSpec("TRI_CHK_LYDV_BYGNING");
            // Worked example: the facade point lies on building 5 and the element is on building
            // 5, but the indoor noise row leads through its room to building 7. Then bygning1 is 5
            // and bygning3 is 7, so bygning1 <> bygning3 and invalid_building is raised, rejecting
            // the row.
            trig.Spec = "create or replace \r\n" +
                    "TRIGGER TRI_CHK_LYDV_BYGNING \r\n" +
                    "BEFORE INSERT OR UPDATE ON Lydveg \r\n" +
                    "FOR EACH ROW \r\n" +
                    "declare \r\n" +
                    "  invalid_building exception; \r\n" +
                    "  bygning1 " + DBTyp("StortTall", DBSys) + "; \r\n" +
                    "  bygning2 " + DBTyp("StortTall", DBSys) + "; \r\n" +
                    "  bygning3 " + DBTyp("StortTall", DBSys) + "; \r\n" +
                    "BEGIN \r\n" +
                    "  select id into bygning1 from Bygning where exists (select null from Fasadepunkt where Bygning.id = Fasadepunkt.bygning and Fasadepunkt.id = :new.fasadepunkt); \r\n" +
                    "  select id into bygning2 from Bygning where exists (select null from Bygningselement where Bygning.id = Bygningselement.bygning and Bygningselement.id = :new.bygningselement); \r\n" +
                    "  select id into bygning3 from Bygning where exists (select null from Bruksenhet where Bygning.id = Bruksenhet.bygning and \r\n" +
                    "      exists (select null from Rom where Bruksenhet.id = Rom.bruksenhet and \r\n" +
                    "      exists (select null from Romsituasjon where Rom.id = Romsituasjon.rom and \r\n" +
                    "      exists (select null from StoyInne where Romsituasjon.id = StoyInne.romsituasjon and StoyInne.id = :new.stoyInne ) ) ) ); \r\n" +
                    "  if ( bygning1 <> bygning2 or bygning1 <> bygning3 ) Then \r\n" +
                    "    raise invalid_building; \r\n" +
                    "  end if; \r\n" +
                    "END; ";
            DBStoPro.Add(trig);
            #endregion

            #region TRI_CHK_LYDV_KILDE
            // Before every insert or update on Lydveg, this trigger compares the source of the new
            // indoor noise row with the source of the new facade point. If they differ, it raises
            // invalid_kilde. For example, a StoyInne with kilde 0 (Veg) cannot be combined with a
            // Fasadepunkt for kilde 1 (Jernbane).
            trig = new clsDBSpec("TRI_CHK_LYDV_KILDE");
            trig.Spec = "create or replace \r\n" +
                    "TRIGGER TRI_CHK_LYDV_KILDE \r\n" +
                    "BEFORE INSERT OR UPDATE ON Lydveg \r\n" +
                    "FOR EACH ROW \r\n" +
                    "declare \r\n" +
                    "  invalid_kilde exception; \r\n" +
                    "  kilde1 " + DBTyp("StortTall", DBSys) + "; \r\n" +
                    "  kilde2 " + DBTyp("StortTall", DBSys) + "; \r\n" +
                    "BEGIN \r\n" +
                    "  select kilde into kilde1 from StoyInne where StoyInne.id = :new.stoyinne; \r\n" +
                    "  select kilde into kilde2 from Fasadepunkt where Fasadepunkt.id = :new.fasadepunkt; \r\n" +
                    "  if ( kilde1 <> kilde2 ) then \r\n" +
                    "    raise invalid_kilde; \r\n" +
                    "  end if; \r\n" +
                    "END; ";
            DBStoPro.Add(trig);
            #endregion


            #endregion kontroller definisjoner


            #region indekser
            // The constructor takes the index name, and Spec names the table and the column. Every
            // column indexed here is a foreign-key column declared above. Oracle does not index
            // foreign keys on its own, and cascading deletes and the trigger lookups search these
            // child columns by parent id.
            tab = new clsDBSpec("idx_Bygningselement_bygning");
            tab.Spec = "Bygningselement (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Kildejustering_bygning");
            tab.Spec = "Kildejustering (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Kildejustering_kilde");
            tab.Spec = "Kildejustering (kilde)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Kildejustering_situasjon");
            tab.Spec = "Kildejustering (situasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_JustParameter_kildejust");
            tab.Spec = "Justeringsparameter (kildejustering)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Tiltak_situasjon");
            tab.Spec = "Tiltak (situasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Tiltak_bygning");
            tab.Spec = "Tiltak (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_SitKost_tiltak");
            tab.Spec = "Situasjonskostnad (tiltak)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_TiltakT_tiltak");
            tab.Spec = "Tiltakstype (tiltak)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Sammendrag_bygning");
            tab.Spec = "Sammendrag (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Sammendrag_situasjon");
            tab.Spec = "Sammendrag (situasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_SammendragK_sammendrag");
            tab.Spec = "SammendragK (sammendrag)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_SammendragK_kilde");
            tab.Spec = "SammendragK (kilde)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Bruksenhet_bygning");
            tab.Spec = "Bruksenhet (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Rom_bruksenhet");
            tab.Spec = "Rom (bruksenhet)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Romsituasjon_situasjon");
            tab.Spec = "Romsituasjon (situasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Romsituasjon_rom");
            tab.Spec = "Romsituasjon (rom)";
            DBIndexs.Add(tab);
            // hovedkilde is indexed even though its foreign key does not cascade on delete.
            // Checking whether a Kilde row is still in use as a main source searches this column.
            tab = new clsDBSpec("idx_Romsituasjon_hovedkilde");
            tab.Spec = "Romsituasjon (hovedkilde)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_StoyInne_kilde");
            tab.Spec = "StoyInne (kilde)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_StoyInne_romsituasjon");
            tab.Spec = "StoyInne (romsituasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Fasadep_kilde");
            tab.Spec = "Fasadepunkt (kilde)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Fasadep_bygning");
            tab.Spec = "Fasadepunkt (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Sted_fasadepunkt");
            tab.Spec = "Sted (fasadepunkt)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Utesituasjon_situasjon");
            tab.Spec = "Utesituasjon (situasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Utesituasjon_fasadepunkt");
            tab.Spec = "Utesituasjon (fasadepunkt)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Beregningsparam_utesit");
            tab.Spec = "Beregningsparameter (utesituasjon)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Spekter_stoy");
            tab.Spec = "Spekter (stoy)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Stoyniva_stoy");
            tab.Spec = "Stoyniva (stoy)";
            DBIndexs.Add(tab);
            // Only Bilde.bygning gets an index here. Bilde.bygningselement is declared unique, and
            // Oracle backs unique constraints with an index of its own.
            tab = new clsDBSpec("idx_Bilde_bygning");
            tab.Spec = "Bilde (bygning)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Lydveg_bygningselement");
            tab.Spec = "Lydveg (bygningselement)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Lydveg_fasadepunkt");
            tab.Spec = "Lydveg (fasadepunkt)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Lydveg_stoyInne");
            tab.Spec = "Lydveg (stoyInne)";
            DBIndexs.Add(tab);
            // Each Kildeutvalgparameter parent column gets its own index, so deletes cascading
            // from either Justeringsparameter or Beregningsparameter can find the child rows.
            tab = new clsDBSpec("idx_Kildeutv_justerinspara");
            tab.Spec = "Kildeutvalgparameter (justeringsparameter)";
            DBIndexs.Add(tab);
            tab = new clsDBSpec("idx_Kildeutv_beregningspar");
            tab.Spec = "Kildeutvalgparameter (beregningsparameter)";
            DBIndexs.Add(tab);
            #endregion
        }

        #endregion DefinerDatabaseTabeller

    }
    #endregion Class clsDatabase
}
