/*
 * Reads an extended calculation basis from a byte blob: day, evening and night amounts per segment
 * and amount class, parameter labels, a six-dimensional table of partial contributions and a
 * residual per frequency band. Load reads a version int and a 20-character block ident, then
 * dispatches on the ident. An ident starting with "VSTØY" goes to NVDBGrunnlagBlob.Load, one
 * starting with "NorCalc" is parsed here after its dimensions are checked against the blob length,
 * and any other ident throws. After loading, GetQDENTML and GetDENDistr derive totals and shares
 * from the segment amounts.
 */
using System;
using System.Windows.Forms;
using GeoUtils;
using CommonUtils;
using System.Xml.Serialization;


namespace Innemodul
{
	/// <summary>
	/// Utvidet kalkulasjonsgrunnlag
	/// </summary>
	public class UtvGrunnlagBlob
	{
		/// <summary>
		/// Default version only; Load overwrites Versjon with the value stored in the blob.
		/// </summary>
		private const int VERSIONMAIN = 2;


		public int Versjon = VERSIONMAIN;
		public string BlokkIdent = "NorCalc 3";

		public string SegmentIDNavn = "Referanselenke";
		public string MengdeNavn = "ÅDT";
		public int AntallMengdeklasser = 3;

		public string[] Mengdeklasser;

		public string Param1Navn = "Hastighet";
		public int Param1AntVerdier = 3;

		public string Param2Navn = "Dekke";
		public int Param2AntVerdier = 3;

		public int AntallSegment = 5;

		public UtvGrunnlagSegData[] Segmentdata;

		public int AntallEnheter = 2;
		public int AntallFrekvensbånd = 27;

		/// <summary>
		/// Indexed [segment, amount class, unit, frequency band, parameter 1 value, parameter 2
		/// value]; Load fills each cell from a 16-bit integer.
		/// </summary>
		public float[,,,,,] Delbidrag;
		public float[] Restbidrag;

		/// <summary>
		/// The arguments replace the field defaults before any array is sized, so every array
		/// matches the counts passed in; label strings start as "" rather than null.
		/// </summary>
		public UtvGrunnlagBlob(int antseg, int antmengde, int antenhet, int antfrek, int antpar1, int antpar2)
		{
			AntallSegment = antseg;
			AntallMengdeklasser = antmengde;
			AntallEnheter = antenhet;
			AntallFrekvensbånd = antfrek;
			Param1AntVerdier = antpar1;
			Param2AntVerdier = antpar2;

			int isek, imengde;

			Mengdeklasser = new string[AntallMengdeklasser];
			for (imengde = 0; imengde < AntallMengdeklasser; imengde++)
			{
				Mengdeklasser[imengde] = "";
			}

			Segmentdata = new UtvGrunnlagSegData[AntallSegment];
			for (isek = 0; isek < AntallSegment; isek++)
			{
				Segmentdata[isek] = new UtvGrunnlagSegData(AntallMengdeklasser, Param1AntVerdier, Param2AntVerdier);
			}

			Delbidrag = new float[AntallSegment,AntallMengdeklasser, AntallEnheter, AntallFrekvensbånd, Param1AntVerdier, Param2AntVerdier];
			Restbidrag = new float[AntallFrekvensbånd];

		}

		/// <summary>
		/// Qtot sums day, evening and night over the first ntc classes, and Akveld and Anatt are
		/// the evening and night percentages of it. Example: ntc 1 with class 0 holding 80, 15 and
		/// 5 gives Qtot 100, Akveld 15 and Anatt 5. A zero total gives NaN or infinity rather than
		/// an exception.
		/// </summary>
		public void GetQDENTML(int iseg, int ntc, out double Qtot, out double Akveld, out double Anatt, out double Amiddels, out double Atung)
		{
			Qtot = 0;
			int ikl;
			float akveld, anatt;

			akveld = anatt = 0;

			for (ikl = 0; ikl < ntc; ikl++)
			{
				Qtot += Segmentdata[iseg].MengdeDag[ikl];
				Qtot += Segmentdata[iseg].MengdeKveld[ikl];
				akveld += Segmentdata[iseg].MengdeKveld[ikl];
				Qtot += Segmentdata[iseg].MengdeNatt[ikl];
				anatt += Segmentdata[iseg].MengdeNatt[ikl];
			}
			Akveld = akveld / Qtot * 100;
			Anatt = anatt / Qtot * 100;


			// Reuses the two locals for the all-period totals of classes 1 and 2, so the segment
			// needs at least three classes whatever ntc is.
			akveld = Segmentdata[iseg].MengdeDag[1] + Segmentdata[iseg].MengdeKveld[1] + Segmentdata[iseg].MengdeNatt[1];
			anatt = Segmentdata[iseg].MengdeDag[2] + Segmentdata[iseg].MengdeKveld[2] + Segmentdata[iseg].MengdeNatt[2];

			Amiddels = akveld / Qtot * 100;
			Atung = anatt / Qtot * 100;

		}

		/// <summary>
		/// Returns fractions of one class's total, not percentages: 60, 30 and 10 give 0.6, 0.3 and
		/// 0.1.
		/// </summary>
		public void GetDENDistr(int iseg, int itc, out double pctD, out double pctE, out double pctN)
		{
			float Qtot = Segmentdata[iseg].MengdeDag[itc]+ Segmentdata[iseg].MengdeKveld[itc] + Segmentdata[iseg].MengdeNatt[itc];

			pctD = (Segmentdata[iseg].MengdeDag[itc])/Qtot;
			pctE = (Segmentdata[iseg].MengdeKveld[itc]) / Qtot;
			pctN = (Segmentdata[iseg].MengdeNatt[itc]) / Qtot;

		}

		/// <summary>
		/// Returns object because the result is either this type or an NVDBGrunnlagBlob, depending
		/// on the ident.
		/// </summary>
		public static object Load(byte[] bytes)
		{
			UtvGrunnlagBlob kv;
			int index = 0;

			int isek, ima, ienhet, isub, ipar1, ipar2;

			if (bytes == null)
			{
				return null;
			}

			int ver = CU.GetBytesInt(bytes, ref index);
			string blok = CU.GetBytesString(bytes, ref index, 20);

			if (blok.StartsWith("VSTØY"))
			{
				return NVDBGrunnlagBlob.Load(bytes);
			}

			if (!blok.StartsWith("NorCalc"))
			{
				throw new Exception("Ukjent BlokkIdent i utvidet beregningsgrunnlag");
			}
			int nseg = CU.GetBytesInt(bytes, ref index);
			int namg = CU.GetBytesInt(bytes, ref index);
			int nen = CU.GetBytesInt(bytes, ref index);
			int nfrek=CU.GetBytesInt(bytes, ref index);
			int n1 = CU.GetBytesInt(bytes, ref index);
			int n2 = CU.GetBytesInt(bytes, ref index);

			// Each dimension must be non-negative and no larger than the bytes left. The running
			// product is capped at rest + 1 so it cannot overflow but still exceeds rest when the
			// table is too large. Dimensions 10, 3, 2, 27, 3 and 3 give 4860 cells.
			long rest = bytes.Length - index;
			long delceller = 1;
			foreach (int n in new int[] { nseg, namg, nen, nfrek, n1, n2 })
			{
				if (n < 0 || n > rest)
				{
					throw new Exception("Ugyldig dimensjon i utvidet beregningsgrunnlag");
				}
				delceller = Math.Min(delceller * n, rest + 1);
			}
			long perSegment = 1 + 3L * namg + n1 + n2;
			// Comparing against rest / nseg first keeps nseg * perSegment from overflowing in the
			// next estimate.
			if (nseg > 0 && perSegment > rest / nseg)
			{
				throw new Exception("Ugyldig dimensjon i utvidet beregningsgrunnlag");
			}
			// Rejects blobs shorter than this estimate before the constructor allocates arrays
			// sized from the header.
			long minBytes = namg + nseg * perSegment + 2 * delceller + 2L * nfrek;
			if (minBytes > rest)
			{
				throw new Exception("Ugyldig dimensjon i utvidet beregningsgrunnlag");
			}

			kv = new UtvGrunnlagBlob(nseg, namg, nen, nfrek, n1, n2);

            kv.Versjon = ver;
            kv.BlokkIdent = blok;

            // Header strings are read in 20-character fields in a fixed order: segment ID name,
            // amount name, one name per class, then the two parameter names.
            kv.SegmentIDNavn = CU.GetBytesString(bytes, ref index, 20);
            kv.MengdeNavn = CU.GetBytesString(bytes, ref index, 20);
            for (ima=0; ima < kv.AntallMengdeklasser; ima++)
			{
				kv.Mengdeklasser[ima] = CU.GetBytesString(bytes, ref index, 20);
			}

            kv.Param1Navn = CU.GetBytesString(bytes, ref index, 20);
            kv.Param2Navn = CU.GetBytesString(bytes, ref index, 20);

			// Each segment holds its ID, then day, evening and night amounts per class, then its
			// parameter 1 and parameter 2 labels.
			for (isek = 0; isek < kv.AntallSegment; isek++)
			{
				kv.Segmentdata[isek].SegmentID = CU.GetBytesString(bytes, ref index, 20);

				for (ima=0; ima < kv.AntallMengdeklasser; ima++)
				{
					kv.Segmentdata[isek].MengdeDag[ima] = CU.GetBytesSingle(bytes, ref index);
				}

				for (ima=0; ima < kv.AntallMengdeklasser; ima++)
				{
					kv.Segmentdata[isek].MengdeKveld[ima] = CU.GetBytesSingle(bytes, ref index);
				}

				for (ima=0; ima < kv.AntallMengdeklasser; ima++)
				{
					kv.Segmentdata[isek].MengdeNatt[ima] = CU.GetBytesSingle(bytes, ref index);
				}

				for (ipar1 = 0; ipar1 < kv.Param1AntVerdier; ipar1++)
				{
					kv.Segmentdata[isek].Parameter1[ipar1] = CU.GetBytesString(bytes, ref index, 20);
				}
				for (ipar2 = 0; ipar2 < kv.Param2AntVerdier; ipar2++)
				{
					kv.Segmentdata[isek].Parameter2[ipar2] = CU.GetBytesString(bytes, ref index, 20);
				}

			}

			// The last index varies fastest, so the byte order must match this nesting exactly;
			// each cell takes two bytes.
			for (isek = 0; isek < kv.AntallSegment; isek++)
			{

				for (ima = 0; ima < kv.AntallMengdeklasser; ima++)
				{
					for (ienhet = 0; ienhet < kv.AntallEnheter; ienhet++)
					{
						for (isub = 0; isub < kv.AntallFrekvensbånd; isub++)
						{
							for (ipar1 = 0; ipar1 < kv.Param1AntVerdier; ipar1++)
							{
								for (ipar2 = 0; ipar2 < kv.Param2AntVerdier; ipar2++)
								{
									kv.Delbidrag[isek, ima, ienhet, isub, ipar1, ipar2] = BitConverter.ToInt16(bytes, index);
									index += 2;
								}
							}
						}
					}
				}
			}

			// The residual per band follows directly after the whole Delbidrag table.
			for (isub=0; isub < kv.AntallFrekvensbånd; isub++)
			{
				kv.Restbidrag[isub] = BitConverter.ToInt16(bytes, index);
				index += 2;
			}

			return kv;
		}
	}

	/// <summary>
	/// One segment's amounts per class for each period, plus its labels for the two parameters.
	/// </summary>
	public class UtvGrunnlagSegData
	{
		public string SegmentID = "";

		public float[] MengdeDag;
		public float[] MengdeKveld;
		public float[] MengdeNatt;

		public string[] Parameter1;
		public string[] Parameter2;


		public UtvGrunnlagSegData(int AntallMengdeklasser, int Param1AntVerdier, int Param2AntVerdier)
		{
			MengdeDag = new float[AntallMengdeklasser];
			MengdeKveld = new float[AntallMengdeklasser];
			MengdeNatt = new float[AntallMengdeklasser];

			Parameter1 = new string[Param1AntVerdier];
			Parameter2 = new string[Param2AntVerdier];

			int n;

			for (n=0; n < Param1AntVerdier; n++)
			{
				Parameter1[n] = "";
			}
			for (n = 0; n < Param2AntVerdier; n++)
			{
				Parameter2[n] = "";
			}
		}
	}

	/// <summary>
	/// Single-record basis stored under the ident "VSTØY", with traffic values and levels as
	/// doubles and one ID string.
	/// </summary>
	public class NVDBGrunnlagBlob
	{
		private const int VERSIONMAIN = 1;

		public int Versjon = VERSIONMAIN;
		public string BlokkIdent = "VSTØY";

		public string ID = "0";
		public double ÅDT = 0;
		public double Vel = 0;
		public double TungA = 0;

		public double Lden = 0;
		public double Leu = 0;
		public double Lnatt = 0;
		public double Lutbi = 0;

		public double[] spek;

		public NVDBGrunnlagBlob(string ID_, double ÅDT_, double Vel_, double TungA_, double Lden_, double Leu_, double Lnatt_, double Lutbi_)
		{
			ID = ID_;
			ÅDT = ÅDT_;
			Vel = Vel_;
			TungA = TungA_;

			Lden = Lden_;
			Leu = Leu_;
			Lnatt = Lnatt_;
			Lutbi = Lutbi_;

			int n;

			// Chooses the spectrum row by speed: below 45 gives row 0, 45 up to 65 gives row 1 and
			// anything higher gives row 2, so Vel 60 selects row 1.
			if (Vel < 45)
			{
				n = 0;
			}
			else if (Vel < 65)
			{
				n = 1;
			}
			else
			{
				n = 2;
			}
			spek = clsImport.VegSpektA[n];

		}

		/// <summary>
		/// Writes the version, the ident as a 20-character field, then through PutBytesValues no
		/// ints, seven doubles and the ID, in the order Load reads them back.
		/// </summary>
		public byte[] Save()
		{
			int bytelen = 4 + 20 + 8 * 8 + (4 + (4 + ID.Length));

			int index = 0;

			byte[] bytes = new byte[bytelen];

			CU.PutBytesInt(bytes, ref index, Versjon);
			CU.PutBytesString(bytes, ref index, BlokkIdent, 20);
			double[] da = new double[] {ÅDT,Vel,TungA,
								Lden,Leu,Lnatt,Lutbi};
			string[] sa = new string[] { ID };

			CU.PutBytesValues(bytes, ref index, new int[] { }, da, sa);

			return bytes;
		}

		public static NVDBGrunnlagBlob Load(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}

			int index = 0;

			int intv = CU.GetBytesInt(bytes, ref index);

			string blok = CU.GetBytesString(bytes, ref index, 20);

			int[] ia;
			double[] da;
			string[] sa;


			// da holds the seven doubles in the order Save wrote them, and sa[0] is the ID; spek
			// is not stored, so the constructor selects it again from the loaded Vel.
			CU.GetBytesValues(bytes, ref index, out ia, out da, out sa);

			double ÅDT = da[0];
			double Vel = da[1];
			double TungA = da[2];

			double Lden = da[3];
			double Leu = da[4];
			double Lnatt = da[5];
			double Lutbi = da[6];


			return new NVDBGrunnlagBlob( sa[0], ÅDT, Vel, TungA,  Lden, Leu, Lnatt, Lutbi);

		}
	}
}
