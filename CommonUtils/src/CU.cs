using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// Common helpers: error queues, binary layout of the model's records, conversions and files.
    /// </summary>
    public static partial class CU
    {
        #region Errors
        public static void SetError(ConcurrentQueue<typError> Q, Exception e, string msg, string module)
        {
            Q?.Enqueue(new typError(module, e?.TargetSite?.Name ?? "", msg, e?.Message ?? "", 0));
        }

        public static void SetError(ConcurrentQueue<typError> Q, string function, string msg, string module)
        {
            Q?.Enqueue(new typError(module, function, msg, "", 0));
        }

        public static void SetError(ConcurrentQueue<typError> Q, int code, string msg, string module)
        {
            Q?.Enqueue(new typError(module, "", msg, "", code));
        }

        public static void SetError(Queue<typError> Q, Exception e, string msg, string module)
        {
            Q?.Enqueue(new typError(module, e?.TargetSite?.Name ?? "", msg, e?.Message ?? "", 0));
        }

        /// <summary>
        /// The text of one error; verbose adds time, module, function and the exception's message.
        /// </summary>
        public static string FormatErrorString(typError e, bool verbose)
        {
            if (!verbose) return e.ErrMsg;
            StringBuilder sb = new StringBuilder();
            sb.Append(e.Tid.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ');
            if (!string.IsNullOrEmpty(e.Modul)) sb.Append(e.Modul);
            if (!string.IsNullOrEmpty(e.Funksjon)) sb.Append('.').Append(e.Funksjon);
            if (e.Kode != 0) sb.Append(" (").Append(e.Kode).Append(')');
            sb.Append(": ").Append(e.ErrMsg);
            if (!string.IsNullOrEmpty(e.ExMsg)) sb.Append(Environment.NewLine).Append(e.ExMsg);
            return sb.ToString();
        }

        /// <summary>
        /// All errors of the queue, one per line, oldest first. The queue is left as it is.
        /// </summary>
        public static string FormatErrorList(ConcurrentQueue<typError> Q, bool verbose)
        {
            StringBuilder sb = new StringBuilder();
            if (Q == null) return "";
            foreach (typError e in Q)
            {
                if (sb.Length > 0) sb.Append("\r\n");
                sb.Append(FormatErrorString(e, verbose));
            }
            return sb.ToString();
        }
        #endregion

        #region Structs
        /// <summary>The bytes of a [StructLayout] struct.</summary>
        public static byte[] Struct2Bytes(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally { Marshal.FreeHGlobal(ptr); }
            return bytes;
        }

        /// <summary>A [StructLayout] struct of type t read from the start of bytes.</summary>
        public static object Bytes2Struct(byte[] bytes, Type t)
        {
            GCHandle h = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try { return Marshal.PtrToStructure(h.AddrOfPinnedObject(), t); }
            finally { h.Free(); }
        }
        #endregion

        #region Serialisering
        /// <summary>
        /// An arbitrary [Serializable] value as bytes (binary formatter). null gives an empty
        /// array, which ObjLoad turns back into null.
        /// </summary>
        public static byte[] ObjSave(object obj)
        {
            if (obj == null) return new byte[0];
            return obj.ToBytes();
        }

        /// <summary>The value ObjSave wrote; null for null or empty bytes.</summary>
        public static object ObjLoad(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            return bytes.ToObject();
        }
        #endregion

        #region Hash og GUID
        /// <summary>
        /// The bytes (a GUID or a hash) as upper-case hex, two characters per byte. Used as a
        /// dictionary key and as a suffix of temporary table names, so it holds only 0-9 and A-F.
        /// </summary>
        public static string Bytes2Hash(byte[] bytes)
        {
            if (bytes == null) return "";
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// The MD5 hash (16 bytes, the size of a GUID) of data in hash, returned as Bytes2Hash
        /// text.
        /// </summary>
        public static string MakeHash(byte[] data, out byte[] hash)
        {
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(data ?? new byte[0]);
            return Bytes2Hash(hash);
        }

        /// <summary>True when both are null or hold the same bytes.</summary>
        public static bool ByteArraysEqual(byte[] a, byte[] b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }

        /// <summary>True when two GUIDs/hashes are the same.</summary>
        public static bool ByteHashesEqual(byte[] a, byte[] b)
        {
            return ByteArraysEqual(a, b);
        }
        #endregion

        #region Bytelayout (PutBytes*/GetBytes*)
        // The layout of every record the model saves (files, database blobs, settings): numbers
        // little-endian as BitConverter writes them (int 4, long 8, short 2, float 4, double 8,
        // bool 1 byte), a GUID/hash as 16 raw bytes, a string as a 4-byte length followed by one
        // byte per character (Windows-1252, so æøå and ÆØÅ keep one byte each), a list of byte
        // arrays and each of the three value arrays as a 4-byte count followed by the items.
        // Callers size their buffers from this, e.g. 4 + s.Length for a string.

        /// <summary>Single-byte character set of the stored strings.</summary>
        private static readonly Encoding Tegnsett = HentTegnsett();

        private static Encoding HentTegnsett()
        {
            try { return Encoding.GetEncoding(1252); }
            catch (Exception) { return Encoding.GetEncoding(28591); } // Latin-1, also one byte per char
        }

        public static void PutBytesInt(byte[] buf, ref int pos, int value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buf, pos, 4);
            pos += 4;
        }

        public static void PutBytesLong(byte[] buf, ref int pos, long value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buf, pos, 8);
            pos += 8;
        }

        public static void PutBytesShort(byte[] buf, ref int pos, short value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buf, pos, 2);
            pos += 2;
        }

        public static void PutBytesSingle(byte[] buf, ref int pos, float value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buf, pos, 4);
            pos += 4;
        }

        public static void PutBytesDouble(byte[] buf, ref int pos, double value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buf, pos, 8);
            pos += 8;
        }

        public static void PutBytesBool(byte[] buf, ref int pos, bool value)
        {
            buf[pos] = (byte)(value ? 1 : 0);
            pos += 1;
        }

        /// <summary>16 raw bytes; a shorter or missing hash is padded with zero bytes.</summary>
        public static void PutBytesHash(byte[] buf, ref int pos, byte[] hash)
        {
            Array.Clear(buf, pos, 16);
            if (hash != null) Array.Copy(hash, 0, buf, pos, Math.Min(16, hash.Length));
            pos += 16;
        }

        /// <summary>4-byte length, then one byte per character. null is written as "".</summary>
        public static void PutBytesString(byte[] buf, ref int pos, string value)
        {
            byte[] b = Tegnsett.GetBytes(value ?? "");
            PutBytesInt(buf, ref pos, b.Length);
            Array.Copy(b, 0, buf, pos, b.Length);
            pos += b.Length;
        }

        /// <summary>
        /// Exactly len bytes and no length: the text cut to len characters, padded with spaces.
        /// </summary>
        public static void PutBytesString(byte[] buf, ref int pos, string value, int len)
        {
            string s = value ?? "";
            if (s.Length > len) s = s.Substring(0, len);
            byte[] b = Tegnsett.GetBytes(s.PadRight(len));
            Array.Copy(b, 0, buf, pos, Math.Min(len, b.Length));
            pos += len;
        }

        /// <summary>
        /// 4-byte count, then each array as a 4-byte length and its bytes. A null entry is
        /// written with length 0 and read back as null.
        /// </summary>
        public static void PutBytesLstBytes(byte[] buf, ref int pos, List<byte[]> lst)
        {
            int n = lst == null ? 0 : lst.Count;
            PutBytesInt(buf, ref pos, n);
            for (int i = 0; i < n; i++)
            {
                byte[] b = lst[i];
                int l = b == null ? 0 : b.Length;
                PutBytesInt(buf, ref pos, l);
                if (l > 0) Array.Copy(b, 0, buf, pos, l);
                pos += l;
            }
        }

        /// <summary>
        /// Three counted arrays: 4-byte count and the ints, 4-byte count and the doubles, 4-byte
        /// count and the strings (each as PutBytesString).
        /// </summary>
        public static void PutBytesValues(byte[] buf, ref int pos, int[] ints, double[] dbls, string[] strs)
        {
            int i;
            int n = ints == null ? 0 : ints.Length;
            PutBytesInt(buf, ref pos, n);
            for (i = 0; i < n; i++) PutBytesInt(buf, ref pos, ints[i]);
            n = dbls == null ? 0 : dbls.Length;
            PutBytesInt(buf, ref pos, n);
            for (i = 0; i < n; i++) PutBytesDouble(buf, ref pos, dbls[i]);
            n = strs == null ? 0 : strs.Length;
            PutBytesInt(buf, ref pos, n);
            for (i = 0; i < n; i++) PutBytesString(buf, ref pos, strs[i]);
        }

        public static int GetBytesInt(byte[] buf, ref int pos)
        {
            int v = BitConverter.ToInt32(buf, pos);
            pos += 4;
            return v;
        }

        public static long GetBytesLong(byte[] buf, ref int pos)
        {
            long v = BitConverter.ToInt64(buf, pos);
            pos += 8;
            return v;
        }

        public static short GetBytesShort(byte[] buf, ref int pos)
        {
            short v = BitConverter.ToInt16(buf, pos);
            pos += 2;
            return v;
        }

        public static float GetBytesSingle(byte[] buf, ref int pos)
        {
            float v = BitConverter.ToSingle(buf, pos);
            pos += 4;
            return v;
        }

        public static double GetBytesDouble(byte[] buf, ref int pos)
        {
            double v = BitConverter.ToDouble(buf, pos);
            pos += 8;
            return v;
        }

        public static bool GetBytesBool(byte[] buf, ref int pos)
        {
            bool v = buf[pos] != 0;
            pos += 1;
            return v;
        }

        public static byte[] GetBytesHash(byte[] buf, ref int pos)
        {
            byte[] hash = new byte[16];
            Array.Copy(buf, pos, hash, 0, 16);
            pos += 16;
            return hash;
        }

        public static string GetBytesString(byte[] buf, ref int pos)
        {
            int len = GetBytesInt(buf, ref pos);
            if (len <= 0) return "";
            string s = Tegnsett.GetString(buf, pos, len);
            pos += len;
            return s;
        }

        /// <summary>A fixed field of len bytes; the padding at its end is dropped.</summary>
        public static string GetBytesString(byte[] buf, ref int pos, int len)
        {
            string s = Tegnsett.GetString(buf, pos, len);
            pos += len;
            return s.TrimEnd('\0', ' ');
        }

        public static void GetBytesLstBytes(byte[] buf, ref int pos, out List<byte[]> lst)
        {
            int n = GetBytesInt(buf, ref pos);
            lst = new List<byte[]>(Math.Max(0, n));
            for (int i = 0; i < n; i++)
            {
                int l = GetBytesInt(buf, ref pos);
                if (l <= 0)
                {
                    lst.Add(null);
                    continue;
                }
                byte[] b = new byte[l];
                Array.Copy(buf, pos, b, 0, l);
                pos += l;
                lst.Add(b);
            }
        }

        public static void GetBytesValues(byte[] buf, ref int pos, out int[] ints, out double[] dbls, out string[] strs)
        {
            int i;
            int n = GetBytesInt(buf, ref pos);
            ints = new int[Math.Max(0, n)];
            for (i = 0; i < n; i++) ints[i] = GetBytesInt(buf, ref pos);
            n = GetBytesInt(buf, ref pos);
            dbls = new double[Math.Max(0, n)];
            for (i = 0; i < n; i++) dbls[i] = GetBytesDouble(buf, ref pos);
            n = GetBytesInt(buf, ref pos);
            strs = new string[Math.Max(0, n)];
            for (i = 0; i < n; i++) strs[i] = GetBytesString(buf, ref pos);
        }
        #endregion

        #region Verdier fra database (DataRow/Hashtable)
        // dbValue is a cell as the database layer gives it (DBNull.Value or null when empty).
        // påkrevd: the value must be there; an empty cell then returns false. Without it an
        // empty cell is accepted (true) and result is left as it was. A value that cannot be
        // converted always returns false and leaves result unchanged.

        public static bool GetInt(object dbValue, bool påkrevd, ref int result)
        {
            if (dbValue == null || dbValue == DBNull.Value) return !påkrevd;
            try
            {
                result = Convert.ToInt32(dbValue, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }

        public static bool GetLong(object dbValue, bool påkrevd, ref long result)
        {
            if (dbValue == null || dbValue == DBNull.Value) return !påkrevd;
            try
            {
                result = Convert.ToInt64(dbValue, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }

        public static bool GetDouble(object dbValue, bool påkrevd, ref double result)
        {
            if (dbValue == null || dbValue == DBNull.Value) return !påkrevd;
            try
            {
                if (dbValue is string s)
                    result = Convert.ToDouble(ConvertDecimalToCurrentCulture(s.Trim()));
                else
                    result = Convert.ToDouble(dbValue, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { return false; }
        }

        public static bool GetString(object dbValue, bool påkrevd, ref string result)
        {
            if (dbValue == null || dbValue == DBNull.Value) return !påkrevd;
            result = Convert.ToString(dbValue, CultureInfo.InvariantCulture);
            return true;
        }

        public static bool GetDateTime(object dbValue, bool påkrevd, ref DateTime result)
        {
            if (dbValue == null || dbValue == DBNull.Value) return !påkrevd;
            try
            {
                result = Convert.ToDateTime(dbValue);
                return true;
            }
            catch (Exception) { return false; }
        }
        #endregion

        #region Konvertering
        /// <summary>The integer in s (spaces allowed); 0 when s holds none.</summary>
        public static int Str2Int(string s)
        {
            if (s == null) return 0;
            return int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        }

        /// <summary>
        /// s with its decimal point or comma turned into the current culture's decimal
        /// separator, ready for Convert.ToDouble.
        /// </summary>
        public static string ConvertDecimalToCurrentCulture(string s)
        {
            if (s == null) return s;
            string dec = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return s.Replace(",", dec).Replace(".", dec);
        }

        /// <summary>
        /// The date in a text written by DateTime.ToISODateString(sep, ...): "yyyy-MM-dd", followed
        /// optionally by sep and the time as hours, minutes and seconds (any or no separator
        /// between them). DateTime.MinValue when the text holds no such date.
        /// </summary>
        public static DateTime DecodeISODateString(string s, string sep)
        {
            if (string.IsNullOrWhiteSpace(s)) return DateTime.MinValue;
            s = s.Trim();
            string datodel = s, tiddel = "";
            int i = string.IsNullOrEmpty(sep) ? -1 : s.IndexOf(sep, StringComparison.Ordinal);
            if (i >= 0)
            {
                datodel = s.Substring(0, i);
                tiddel = s.Substring(i + sep.Length);
            }
            string[] d = datodel.Split('-');
            if (d.Length != 3
                || !int.TryParse(d[0], NumberStyles.None, CultureInfo.InvariantCulture, out int år)
                || !int.TryParse(d[1], NumberStyles.None, CultureInfo.InvariantCulture, out int mnd)
                || !int.TryParse(d[2], NumberStyles.None, CultureInfo.InvariantCulture, out int dag))
                return DateTime.MinValue;
            // The time digits, whatever separates them: "14:05:09", "14.05.09" and "140509" alike.
            StringBuilder siffer = new StringBuilder();
            foreach (char c in tiddel) if (char.IsDigit(c)) siffer.Append(c);
            string t = siffer.ToString().PadRight(6, '0');
            try
            {
                return new DateTime(år, mnd, dag,
                    int.Parse(t.Substring(0, 2), CultureInfo.InvariantCulture),
                    int.Parse(t.Substring(2, 2), CultureInfo.InvariantCulture),
                    int.Parse(t.Substring(4, 2), CultureInfo.InvariantCulture));
            }
            catch (ArgumentOutOfRangeException) { return DateTime.MinValue; }
        }

        /// <summary>
        /// 0 when a and b lie within tolSek seconds of each other, else 1 when a is the later and
        /// -1 when a is the earlier.
        /// </summary>
        public static int FuzzyDateTimeCompare(DateTime a, DateTime b, double tolSek)
        {
            double diff = (a - b).TotalSeconds;
            if (Math.Abs(diff) <= tolSek) return 0;
            return diff > 0 ? 1 : -1;
        }
        #endregion

        #region Diverse beregning
        /// <summary>
        /// How many of n items to handle between two progress messages: about antMeldinger
        /// messages in all, but never fewer than minSteg items between them (and at least 1, as
        /// callers use it with %).
        /// </summary>
        public static int CalcNDiff(int n, int minSteg, int antMeldinger)
        {
            int d = antMeldinger > 0 ? n / antMeldinger : n;
            if (d < minSteg) d = minSteg;
            return Math.Max(1, d);
        }

        /// <summary>The indices (ascending) of the largest value; several on a tie.</summary>
        public static List<int> IndexOfLargestInArray(List<int> lst)
        {
            List<int> idx = new List<int>();
            for (int i = 0; i < lst.Count; i++)
            {
                if (idx.Count == 0 || lst[i] > lst[idx[0]])
                {
                    idx.Clear();
                    idx.Add(i);
                }
                else if (lst[i] == lst[idx[0]]) idx.Add(i);
            }
            return idx;
        }

        /// <summary>The indices (ascending) of the largest value; several on a tie.</summary>
        public static List<int> IndexOfLargestInArray(List<double> lst)
        {
            List<int> idx = new List<int>();
            for (int i = 0; i < lst.Count; i++)
            {
                if (idx.Count == 0 || lst[i] > lst[idx[0]])
                {
                    idx.Clear();
                    idx.Add(i);
                }
                else if (lst[i] == lst[idx[0]]) idx.Add(i);
            }
            return idx;
        }
        #endregion

        #region Filer
        /// <summary>
        /// The user's own data folder for the product (under the roaming application data
        /// folder, on Mono ~/.config), created when missing. No trailing separator.
        /// </summary>
        public static string GetUserDataPath(string productName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), productName);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// path with suffix put in before the extension: "c:\db\bygg.db3" + "_backup" gives
        /// "c:\db\bygg_backup.db3"; a name without extension gets suffix at its end.
        /// </summary>
        public static string AppendToFileName(string path, string suffix)
        {
            int mappe = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            int punkt = path.LastIndexOf('.');
            if (punkt <= mappe) return path + suffix;
            return path.Substring(0, punkt) + suffix + path.Substring(punkt);
        }

        /// <summary>Writes bytes as the whole file; errors go to Q and give false.</summary>
        public static bool WriteBytes2File(byte[] bytes, string path, ConcurrentQueue<typError> Q, string module)
        {
            try
            {
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception e)
            {
                SetError(Q, e, "Kunne ikke skrive filen '" + path + "'", module);
                return false;
            }
        }

        /// <summary>Reads the whole file; a missing or unreadable file goes to Q and gives false.</summary>
        public static bool GetBytesFromFile(out byte[] bytes, string path, ConcurrentQueue<typError> Q, string module)
        {
            bytes = null;
            try
            {
                bytes = File.ReadAllBytes(path);
                return true;
            }
            catch (Exception e)
            {
                SetError(Q, e, "Kunne ikke lese filen '" + path + "'", module);
                return false;
            }
        }

        /// <summary>Deletes the file even when it is read-only; a missing file is no error.</summary>
        public static void DeleteAnyFile(string path, ConcurrentQueue<typError> Q, string module)
        {
            try
            {
                if (!File.Exists(path)) return;
                FileAttributes a = File.GetAttributes(path);
                if ((a & FileAttributes.ReadOnly) != 0) File.SetAttributes(path, a & ~FileAttributes.ReadOnly);
                File.Delete(path);
            }
            catch (Exception e)
            {
                SetError(Q, e, "Kunne ikke slette filen '" + path + "'", module);
            }
        }
        #endregion

        #region Skjermbilder
        /// <summary>
        /// Copies the selected cells (without headers) as text: the rectangle they span, one line
        /// per row and a tab between columns, hidden columns left out and cells in it that are not
        /// selected left empty. This is the form the grids' paste reads back.
        /// </summary>
        public static void CopyDGV2Clipboard(DataGridView dgv)
        {
            DataGridViewSelectedCellCollection cells = dgv.SelectedCells;
            if (cells.Count == 0) return;
            int minr = int.MaxValue, minc = int.MaxValue, maxr = -1, maxc = -1;
            foreach (DataGridViewCell c in cells)
            {
                minr = Math.Min(minr, c.RowIndex);
                maxr = Math.Max(maxr, c.RowIndex);
                minc = Math.Min(minc, c.ColumnIndex);
                maxc = Math.Max(maxc, c.ColumnIndex);
            }
            StringBuilder sb = new StringBuilder();
            for (int r = minr; r <= maxr; r++)
            {
                bool første = true;
                for (int c = minc; c <= maxc; c++)
                {
                    if (!dgv.Columns[c].Visible) continue;
                    if (!første) sb.Append('\t');
                    første = false;
                    DataGridViewCell cell = dgv[c, r];
                    if (cell.Selected) sb.Append(Convert.ToString(cell.FormattedValue));
                }
                sb.Append("\r\n");
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>
        /// Removes the control's bindings. Mono's DataBindings.Clear leaves a removed binding hooked
        /// to the control, so it would go on writing the control's value into the object it was
        /// made for when the control is left; it is turned off first.
        /// </summary>
        public static void FjernBindinger(Control c)
        {
            foreach (Binding b in c.DataBindings)
            {
                b.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                b.ControlUpdateMode = ControlUpdateMode.Never;
            }
            c.DataBindings.Clear();
        }

        /// <summary>
        /// Puts the form where the section's settings (posx, posy, sizex, sizey, state, as the
        /// forms' Move and Resize handlers store them) say, with x, y, w, h where a value is
        /// missing. medTilstand also restores the state: -1 minimised, 1 maximised, 0 normal.
        /// </summary>
        public static void SetFormPositionFromSettings(string section, Form f, OppsettB s, int x, int y, bool medTilstand, int w, int h)
        {
            int X = s.GetSettingI(section, "posx", x);
            int Y = s.GetSettingI(section, "posy", y);
            int W = s.GetSettingI(section, "sizex", w);
            int H = s.GetSettingI(section, "sizey", h);
            // State is read before Location and Size are set: they raise Move and Resize, which
            // store state 0 while the form is still normal.
            int State = s.GetSettingI(section, "state", 0);
            f.StartPosition = FormStartPosition.Manual;
            f.Location = new System.Drawing.Point(X, Y);
            f.Size = new System.Drawing.Size(W, H);
            if (medTilstand)
            {
                if (State == -1) f.WindowState = FormWindowState.Minimized;
                else if (State == 1) f.WindowState = FormWindowState.Maximized;
                else f.WindowState = FormWindowState.Normal;
            }
        }
        #endregion

        #region Koordinatsystemer
        /// <summary>Codes (EPSG) of the coordinate systems as clsCSys registers them.</summary>
        public static class enCSys
        {
            public const int UTM32_Euref89 = 25832;
        }
        #endregion
    }

    public static class NumAndStringExtensions
    {
        /// <summary>The int with its four bytes in big-endian order (as shapefile headers store them).</summary>
        public static int ToBigEndian(this int value)
        {
            return BitConverter.IsLittleEndian ? SwapBytes(value) : value;
        }

        /// <summary>An int read from big-endian bytes, turned to the host's little-endian order.</summary>
        public static int ToLittleEndian(this int value)
        {
            return BitConverter.IsLittleEndian ? SwapBytes(value) : value;
        }

        private static int SwapBytes(int v)
        {
            uint u = (uint)v;
            return (int)((u >> 24) | ((u >> 8) & 0xFF00) | ((u << 8) & 0xFF0000) | (u << 24));
        }

        /// <summary>
        /// A number as import files write it, with '.' or ',' as decimal sign. False for text that
        /// is no finite number, e.g. "-INF" (callers then store -999).
        /// </summary>
        public static bool TryParseDouble(string s, out double value)
        {
            value = 0;
            if (s == null) return false;
            if (!double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return false;
            if (double.IsNaN(d) || double.IsInfinity(d)) return false;
            value = d;
            return true;
        }

        /// <summary>The text with its first n characters in lower case ("Lagring" → "lagring").</summary>
        public static string LowLeft(this string s, int n)
        {
            if (string.IsNullOrEmpty(s) || n <= 0) return s;
            if (n >= s.Length) return s.ToLower();
            return s.Substring(0, n).ToLower() + s.Substring(n);
        }
    }

    public static class CUExtensions
    {
        #region Dato
        /// <summary>
        /// "yyyy-MM-dd", with time "yyyy-MM-dd{sep}HH{timeSep}mm{timeSep}ss" (e.g. with "_":
        /// "2021-03-09_14:05:09"). Fixed width, so such texts sort and compare as the dates do.
        /// CU.DecodeISODateString(s, sep) reads it back.
        /// </summary>
        public static string ToISODateString(this DateTime d, string sep, bool withTime, char timeSep = ':')
        {
            string s = d.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture);
            if (!withTime) return s;
            string t = timeSep.ToString();
            return s + sep + d.ToString("HH", CultureInfo.InvariantCulture) + t + d.ToString("mm", CultureInfo.InvariantCulture)
                + t + d.ToString("ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Short Norwegian form "dd{dateSep}MM{dateSep}yyyy", with time followed by sep and
        /// "HH:mm" (e.g. (" ", true, "-"): "09-03-2021 14:05").
        /// </summary>
        public static string ToShortDateTimeString(this DateTime d, string sep, bool withTime, string dateSep)
        {
            string s = d.ToString("dd", CultureInfo.InvariantCulture) + dateSep + d.ToString("MM", CultureInfo.InvariantCulture)
                + dateSep + d.ToString("yyyy", CultureInfo.InvariantCulture);
            if (!withTime) return s;
            return s + sep + d.ToString("HH':'mm", CultureInfo.InvariantCulture);
        }
        #endregion

        #region Serialisering
        /// <summary>A [Serializable] object as bytes (binary formatter).</summary>
        public static byte[] ToBytes(this object obj)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>The object that ToBytes wrote.</summary>
        public static object ToObject(this byte[] bytes)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream(bytes))
                return bf.Deserialize(ms);
        }
        #endregion

        #region Feilkøer
        /// <summary>Drops the oldest errors until at most max are left.</summary>
        public static void Clear(this ConcurrentQueue<typError> Q, int max)
        {
            while (Q.Count > max && Q.TryDequeue(out typError _)) { }
        }

        /// <summary>Moves every error of Q, oldest first, to the end of dest.</summary>
        public static void TransferTo(this ConcurrentQueue<typError> Q, ConcurrentQueue<typError> dest)
        {
            while (Q.TryDequeue(out typError e)) dest.Enqueue(e);
        }
        #endregion
    }
}
