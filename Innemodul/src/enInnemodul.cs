namespace Innemodul {

    /// <summary>
    /// Databasesystem og grensesnitt som databasen nås gjennom
    /// </summary>
    /// <remarks>
    /// Unknown er startverdien før oppkobling; UNKNOWN har egen verdi, den eneste DBTyp avviser.
    /// </remarks>
    public enum enDBSystem { Unknown = 0, Access_2003_OleDB = 1, Oracle_OleDB = 2, Oracle_Oracle = 3, SQLite_SQLite = 4, UNKNOWN = 99 }

    /// <summary>
    /// Kilder og mål for import/eksport (clsImport.OnImport og backwork_DoWork)
    /// </summary>
    public enum enImpSource {
        ByggFil,
        SPLIT_ByggFil,
        GABCSV,
        GABCSV_Update,
        MatrDB_Update,
        MatrEierDB_Update,
        CadnaText,
        CadnaText_2,
        NORTIMText,
        KonstrFil,
        KonstrAccess,
        TIL_ByggFil,
        TIL_KonstrFil,

        // Andre navn brukt av kallerne (aliaser)
        FILEWIZARD = ByggFil,
        ArkivFil = ByggFil,
        FilOppdeling = SPLIT_ByggFil,
        Matrikkel = GABCSV,
        MatrikkelVask = GABCSV_Update,
        MatrikkelDB = MatrDB_Update,
        MatrikkelEierDB = MatrEierDB_Update,
        Cadna = CadnaText,
        CadnaUtv = CadnaText_2,
        Nortim = NORTIMText,
        EksportFil = TIL_ByggFil
    }

    /// <summary>
    /// Kolonnene i matrikkelens bygningstabell; ToString() gir kolonnenavnet
    /// </summary>
    public enum enMatrikkelByggTabell { BYGNINGSNR, NORD, OST, KOORDINATSYSTEMKODE }

}  //  End namespace
