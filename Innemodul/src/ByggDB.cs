namespace Innemodul {
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;

    /// <summary>
    /// Databasebrede karakteriseres av hvor mange felt som er med; trenger man få felt, så er det raskere med liten bredde
    /// </summary>
    public enum enDatabredde { Liste=10, Støy=20, Full=50, SpørBruker=98, Irrelevant=99, Sammendrag=Liste, Medium=Støy, Utvidet=Støy, B1=Støy, CompleteModel=Støy, LUK=Støy, Send=Støy, basis=Støy, Komplett=Støy, Hybrid=Støy, Bred=Full, Fire=Full, Alt=Full, Double=Full, MedBildedata=Full, BredTabell=Full, BredEksport=Irrelevant };

    /// <summary>
    /// Henter feltnavn, felttyper og feltlengder for en gitt databasebredde
    /// </summary>
    public delegate void dlgGetDBFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len);

    /// <summary>
    /// Melder fra om bygninger som har fått endret referanselenke
    /// </summary>
    public delegate void EndretRefLink_delegat(long[] byggListe);

    #region Definisjoner

    /// <summary>
    /// This pairs an enDBEndret status with who made the change and when. A default instance has
    /// status UkjentStatus, which the enum's own comment says no record should carry.
    /// </summary>
    public struct DBEndretStruct { public enDBEndret status; public string EndretAv; public DateTime EndretDen; }

    /// <summary>
    /// Med enDBop.BeholdIDB vil de 3 andre felta bli fylt med verdier fra databasen ved oppstart av MetodeM. 
    /// Dette benyttes ikke i denne tilpasningen.
    /// </summary>
    public enum enDBop { OverskrivIDB=0, BeholdIDB=1, SkrivTilIDB=OverskrivIDB };

    /// <summary>
    /// Et sett hvor mye som endres: UkjentStatus-> Fel, ingen skal merkes slik; 
    /// DBErNyest-> visual_DB må lastes inn i RAM; RAMErNyest->visual_DB må skrives ut til disk;
    /// NyFantesIkkeIDB->Skriv ut vDB til Disk etter delete +add; NyFinnesOgsåIDB-> Som over; 
    /// </summary>
    public enum enDBEndret { UkjentStatus=0, DBErNyest=1, RAMErNyest=2, NyFantesIkkeIDB=3, NyFinnesOgsåIDB=4 };

    /// <summary>
    /// Benyttes m.h.p. å avgjøre hvilke datafelt som er relevante for kalkulasjon
    /// </summary>
    public enum enFletting { NullstillErstatt=0, Erstatt=1, Oppdater=2, Vask=3, Tilføy=4, Manuell = 9, SpørBruker=10, Irrelevant = 99, Bytt = NullstillErstatt, PostVask = Vask, Pre = SpørBruker, IngenFletting = Irrelevant, Ingen = Irrelevant };

    /// <summary>
    /// Enable two-way SOSI <-> Norgeskart conversions
    /// </summary>
    public enum enDbIO {
        /// <summary>
        /// Reload ByggDB
        /// </summary>
        ByggDB = 0,
        /// <summary>
        /// Import new version of ByggDB to current project
        /// lastRowKey is a parameter and can be anything,
        /// except "Database" which is reserved for reloading of ByggDB.
        /// This can be used for re-loading a clean database again.
        /// </summary>
        TIL_ByggDB = 1,
        /// <summary>
        /// Used when loading a NorgeskartDB when ByggDB doesn't exist
        /// </summary>
        ByggDB_IMP = 2,
        /// <summary>
        /// Copy records to new project based on fromProject and fromIndex. NB! No rowKeys are produced for new records. Do it separately
        /// </summary>
        ByggDB_COPY = 3,
        /// <summary>
        /// Update summary for all changed records in most important tables using identical fromProject and fromIndex
        /// </summary>
        ByggDB_UPD_SUMMARY = 4,
        /// <summary>
        /// Update efasadeFP, vduFP and FasadePåvirkes with fromProject and fromIndex
        /// </summary>
        ByggDB_UPD_LV_TO_HI_FP = 5,
        /// <summary>
        /// Update x,y and z_terreng
        /// </summary>
        ByggDB_UPD_COORDS = 6,
        /// <summary>
        /// Lag en drøss med nye tabeller i ByggDB
        /// </summary>
        ByggDB_CREATE = 7,

        // Andre navn brukt av kallerne (aliaser)
        ByggDB_EXP = ByggDB,
        GetDB = ByggDB,
        StoreDB = TIL_ByggDB,
        ImportDB = ByggDB_IMP
    }

    /// <summary>
    /// Data som IKKE vises, men som inneholder viktige metadata om forskjellige konfigurasjonselementer
    /// </summary>
    public enum enBildeKlasse { Ukjent = 0, Tegning = 1, Foto = 2, Kart = 3, UtendørsSituasjon = 4, Uteplass = 5, UtendørsSkjerming = 6, Annet = 99, KONSTRUKSJON = Tegning };

    /// <summary>
    /// Filformat for bilder
    /// </summary>
    public enum enBildeType { JPEG = 0, GIF = 1, PNG = 2, BMP = 3, TIFF = 4, WMF = 5, EMF = 6, EXIF = 7, Annet = 99, _NUM = 999, JPG = JPEG, TIF = TIFF };

    #endregion Definisjoner
}  //  End namespace
