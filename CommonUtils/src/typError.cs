using System;

namespace CommonUtils
{
    /// <summary>
    /// One error or warning, as CU.SetError puts it on an error queue and CU.FormatErrorString
    /// shows it.
    /// </summary>
    public struct typError
    {
        public DateTime Tid;
        public string Modul;
        public string Funksjon;
        public string ErrMsg;
        public string ExMsg;
        public int Kode;

        public typError(string modul, string funksjon, string errMsg, string exMsg, int kode)
        {
            this.Tid = DateTime.Now;
            this.Modul = modul;
            this.Funksjon = funksjon;
            this.ErrMsg = errMsg;
            this.ExMsg = exMsg;
            this.Kode = kode;
        }
    }

    /// <summary>
    /// Called by AspectRatioPictureBox when the user inserts an image: the file extension and the
    /// file's bytes.
    /// </summary>
    public delegate void ARPB_LoadImage(string ext, byte[] bytes);
}
