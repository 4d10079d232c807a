using CommonUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;

namespace Innemodul
{
	///<summary>Klasse for brukeroppsett</summary>
	[Serializable]
	public class Oppsett : OppsettB
	{
		///<summary>Brukeropplysningene (første del av settings.dat)</summary>
		public BrukerInf bruker = new BrukerInf();
		///<summary>Databaseoppsettet (andre del av settings.dat)</summary>
		public DBInf dbinfo = new DBInf();
		///<summary>Samme brukeropplysninger som bruker</summary>
		public BrukerInf Bruker { get { return bruker; } set { bruker = value; } }
		///<summary>Samme databaseoppsett som dbinfo</summary>
		public DBInf DBinfo { get { return dbinfo; } set { dbinfo = value; } }

		///<summary>Lager nytt objekt med standard oppsett</summary>
		public Oppsett(): base(Application.ProductName)
		{
			//Default kataloger
			SettStandardKataloger();
		}

		///<summary>Setter katalogoppsettet til installasjonskatalogene</summary>
		private void SettStandardKataloger()
		{
			String p;								//midlertidig katalogstring
			String InstallPath = Application.StartupPath;		//Installasjonskatalogen
			String DataPath = CU.GetUserDataPath(Application.ProductName);

			//Standard sti for hver katalognøkkel
			for (int i = 0; i < KatKeys.Length; i++)
			{
				// The indices follow KatKeys, so reordering that array changes which folder each
				// key gets. Keys 0 and 1 go to the per-user data folder, 2 and 8 start empty, 7 is
				// the help address, and the rest use the install folder.
				if (i < 2) p = DataPath;
				else if (i == 7) p = @"http://www.docs.example/project/Stoybygg-Filer/Hjelp"; //hjelp fil
				else if (i == 2 || i == 8) p = "";							//spektertabeller, matrikkel
				else p = InstallPath;
				// Add throws on a duplicate key, so this must run only once, on a paths dictionary
				// that has no entries yet.
				paths.Add(KatKeys[i], p);
			}
		}

		///<summary>Lagre brukeroppsett</summary>
		public Boolean SaveSettings(clsSignal signal)
		{
			// Nothing is written when nothing has changed, and that still counts as success.
			if (!OppsettEndret) return true;	//Ingen endringer skal lagres

			//Oppsettet lagres til fil
			try
			{
				ConcurrentQueue<CommonUtils.typError> Errors = new ConcurrentQueue<typError>();		//Til feilmeldinger
				string fn = CU.GetUserDataPath(Application.ProductName) + "\\" + "settings.dat";
				byte[] bBruker = Bruker.ToBytes();						//Brukeropplysningene konvert. til array
				byte[] bDBinfo = DBinfo.ToBytes();						//Databaseinfo konvert. til array
				byte[] bsettings = settings.ToBytes();				//Brukerinnstillingene konvert. til array
				byte[] bpaths = paths.ToBytes();							//Stiene konvert. til array
				// The file is four length-prefixed blocks in fixed order: user, database,
				// settings, paths. Each prefix is a 4-byte Int32 from BitConverter, so the byte
				// order follows the machine. For example, blocks of 100, 20, 300 and 50 bytes give
				// 16 + 470 = 486 bytes. LoadSettings reads them back in exactly this order.
				byte[] src = new Byte[4 + bBruker.Length + 4 + bDBinfo.Length + 4 + bsettings.Length + 4 + bpaths.Length];	//Destinasjonsarray
				int current = 0;													//Indekseringsvariabel

				//Brukeropplysningene først
				BitConverter.GetBytes(bBruker.Length).CopyTo(src, current);	//Lengden foran hver del
				current += 4;
				bBruker.CopyTo(src, current);
				current += bBruker.Length;

				//Databaseoppsettet nå
				BitConverter.GetBytes(bDBinfo.Length).CopyTo(src, current);
				current += 4;
				bDBinfo.CopyTo(src, current);
				current += bDBinfo.Length;

				//Innstillingene nå
				BitConverter.GetBytes(bsettings.Length).CopyTo(src, current);
				current += 4;
				bsettings.CopyTo(src, current);
				current += bsettings.Length;

				//Katalogoppsettet nå
				BitConverter.GetBytes(bpaths.Length).CopyTo(src, current);
				current += 4;
				bpaths.CopyTo(src, current);
				current += bpaths.Length;

				//Skriver til filen
				if (!CU.WriteBytes2File(src, fn, Errors, "Oppsett"))	//'Direkte' lagring til fil
					throw new Exception("Feil ved lagring til '" + fn + "'");

				//Markerer at innstillingene nå er lagret
				OppsettEndret = false;	//Oppsett ikke lenger endret
			}
			catch (Exception ex)
			{
				//Aktuell feilmelding
				MessageBox.Show("Feil ved lagring av oppsett:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);

				//Lås forhindrer at flere tråder skriver samtidig
				lock (clsInMod.SignalLock) signal.MsgQueue.Enqueue(new typProgress("Lagre oppsett", "Avbrutt pga feil", 0f, new TimeSpan(), false));
				// Failure is reported both in a dialog and on the shared signal queue.
				// OppsettEndret stays true, so the next save tries again.
				return false;
			}
			return true;

		}

		///<summary>Hent brukeroppsett</summary>
		public static Oppsett LoadSettings(clsSignal signal)
		{
			// The constructor fills in the default folders first, so any block that fails to
			// decode below keeps its default value.
			Oppsett retObj = new Oppsett();		//Brukeroppsettet settes av konstruktøren v/oppstart
				
			byte[] src = null;							//Streng med hele oppsettet
			byte[] bval;										//En delstreng med en gitt verdi (En byte-array som representerer et objekt)
			int current = 0;								//Indeks for aktuell posisjon i kilden
			int nsize;											//Objektets lengde

			//Åpner info-filen
			ConcurrentQueue<CommonUtils.typError> Errors = new ConcurrentQueue<typError>();		//Til feilmeldinger
			string fn = "";												//Full sti til innstillingsfila
			try
			{
				fn = CU.GetUserDataPath(Application.ProductName) + "\\" + "settings.dat";
				if (!CU.GetBytesFromFile(out src, fn, Errors, "Oppsett"))		//Direkte henting fra fil
				{ 
					MessageBox.Show("ADVARSEL: Kunne ikke lese filen med brukerinnstillinger ('" + fn + "')"
						+ "\n\nDersom dette er første gang Støybygg startes, eller dersom denne filen er fjernet med hensikt, kan du se bort fra denne advarselen", "Innlesing av brukerinnstillinger", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// A missing or unreadable file is not treated as an error; the caller gets the
					// defaults.
					return retObj;		//Returnerer bare standardoppsettet, ingen ting å dekode
				}
			}
			catch (Exception ex)
			{
				//Aktuell feilmelding
				MessageBox.Show("Feil ved henting av oppsett:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);

				//Lås forhindrer at flere tråder skriver samtidig
				lock (clsInMod.SignalLock) signal.MsgQueue.Enqueue(new typProgress("Hente oppsett", "Avbrutt pga feil", 0f, new TimeSpan(), false));
			}

			//Dekoder infoen, først bruker-infoen
			try
			{
				// If the read above threw, src is still null, ToInt32 throws, and the outer catch
				// deletes the file.
				nsize = BitConverter.ToInt32(src, current);					//Bit-streng med lengden til neste delstreng
				current += 4;																				//Oppdaterer indeksen til et nivå som ligger rett foran infoverdien 
				bval = new byte[nsize];															//Lager "mottaksstrengen"
				// A truncated file or a length past the end makes this copy throw, and the whole
				// file is then deleted below.
				Array.Copy(src, current, bval, 0, nsize);								//Legger delstrengen i "mottaksstrengen",
				current += nsize;																		//Oppdaterer neste indekseringsposisjon
				// A block that fails to deserialize only shows a message. Its length prefix has
				// already been consumed, so the following blocks still line up.
				try
				{
					retObj.bruker = (BrukerInf)bval.ToObject();
				}
				catch
				{
					MessageBox.Show("Kunne ikke lese informasjon om bruker fra settings.dat"
						, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				//Databaseinfoen nå
				nsize = BitConverter.ToInt32(src, current);
				current += 4;
				bval = new byte[nsize];
				Array.Copy(src, current, bval, 0, nsize);
				current += nsize;
				try
				{
					retObj.dbinfo = (DBInf)bval.ToObject();
				}
				catch
				{
					MessageBox.Show("Kunne ikke lese informasjon om databaseoppsett fra settings.dat"
						, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				//Brukerinnstillingene nå
				nsize = BitConverter.ToInt32(src, current);
				current += 4;
				bval = new byte[nsize];
				Array.Copy(src, current, bval, 0, nsize);
				current += nsize;
				try
				{
					retObj.settings = (Dictionary<string, Hashtable>)bval.ToObject();
				}
				catch
				{
					MessageBox.Show("Kunne ikke lese informasjon om innstillinger fra settings.dat"
						, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				//Stioppsettet nå
				nsize = BitConverter.ToInt32(src, current);
				current += 4;
				bval = new byte[nsize];
				Array.Copy(src, current, bval, 0, nsize);
				current += nsize;
				try
				{
					retObj.paths = (Dictionary<string, string>)bval.ToObject();
				}
				catch
				{
					MessageBox.Show("Kunne ikke lese informasjon om katalogoppsett fra settings.dat"
						, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				//Ingen endringer siden siste innlesing
				retObj.OppsettEndret = false;			//Oppsettet er ikke endret
			}
			catch (Exception ex)
			{
				//Feil ved dekoding, slett aktuell fil
				CU.DeleteAnyFile(fn, Errors, "Oppsett");		//Innstillingsfila fjernes

				//Aktuell feilmelding
				MessageBox.Show("Feil ved dekoding av oppsettverdier:\n\n"
					+ ex.Message + "\n\nFilen '" + fn + "' har derfor blitt slettet", "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);

				//Lås forhindrer at flere tråder skriver samtidig
				lock (clsInMod.SignalLock) signal.MsgQueue.Enqueue(new typProgress("Hente oppsett", "Avbrutt pga feil", 0f, new TimeSpan(), false));
			}
			// The result is always non-null, though it may be partly or wholly the defaults.
			return retObj;
		}

		///<summary>De ulike nøklene i stikatalogen. ("Konfig", "Konstruk", "Spekter", "Elemkat","Byggtype","Kommune", "Kilderef", "Hjelp", "Matrikkel")</summary>
		public static string[] KatKeys = {"Konfig", "Konstruk", "Spekter", "Elemkat", "Byggtype", "Kommune", "Kilderef", "Hjelp", "Matrikkel"};
	} //class Oppsett
} //namespace Innemodul
