/*
 * Reads building, unit, address, postal circuit, status and owner data for the building numbers in
 * ByggNr through five SQL queries on matcon. It flattens the results into one 22-field string row
 * per building in deler, plus per-unit dictionaries of unit numbers, owner names, owner addresses
 * and unit types that the caller supplies. Each query result is first grouped by building number
 * into lists of row positions. A main loop then walks ByggNr in order and builds each row from
 * those groups. Two Proj4 projections are opened before the queries and closed in finally, and an
 * abort signal read under clsInMod.SignalLock is checked between queries and before each building.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ThinkGeo.MapSuite.Core;

namespace Innemodul
{
  public partial class clsImport
  {
    /// <summary>
    /// Returns true when every building was processed. It returns false with Avbryt set when the
    /// abort signal is seen, and false with an error queued when any exception occurs. deler gets
    /// one array per building. Each BrE* dictionary gets an inner dictionary per building number,
    /// keyed by the BRUKSENHET.ID of each unit.
    /// </summary>
    private static bool HentDataFraMatrikkel(
      List<int> ByggNr,
      CommonUtils.clsDataIO matcon,
      List<string[]> deler,
      Dictionary<int, Dictionary<int, string>> BrENavn,
      Dictionary<int, Dictionary<int, string>> BrEAdresse,
      Dictionary<int, Dictionary<int, string>> BrENummer,
      Dictionary<int, Dictionary<int, string>> BrEType,
      clsSignal Signal,
      ref bool Avbryt)
    {
      // Stays true unless the catch block runs; the abort paths return false directly instead.
      bool flag = true;
      List<Adresse> _adresser = new List<Adresse>();
      // Street key, then house number, then a set of letters, rebuilt for each building; it drives
      // the compact address summary in field 1.
      Dictionary<string, Dictionary<int, Dictionary<string, bool>>> _boligAdresserIDenneByg = new Dictionary<string, Dictionary<int, Dictionary<string, bool>>>();
      // Distinct formatted addresses of the current building; its count decides whether unit
      // numbers carry an address prefix.
      Dictionary<string, bool> AdresserIDenneByg = new Dictionary<string, bool>();
      StringBuilder _sb = new StringBuilder();
      // These five maps each hold building number to the row positions in the matching data table,
      // so the per-building loop reads only its own rows instead of rescanning each table.
      Dictionary<int, List<int>> _adresserForBygvsKey = new Dictionary<int, List<int>>();
      Dictionary<int, List<int>> _postKretsForBygvsKey = new Dictionary<int, List<int>>();
      Dictionary<int, List<int>> _status2ForBygvsKey = new Dictionary<int, List<int>>();
      Dictionary<int, List<int>> _tinglystEierIKommuneForBygvsKey = new Dictionary<int, List<int>>();
      Dictionary<int, List<int>> _eierIkkeTinglystForBygvsKey = new Dictionary<int, List<int>>();
      Proj4Projection proj4Projection1 = new Proj4Projection();
      Proj4Projection proj4Projection2 = new Proj4Projection();
      try
      {
        // Coordinate system code 22 selects the projection from 25832, and code 25 selects the one
        // from 25835; both convert into 25833, so every output coordinate shares one system.
        int esriCode1 = 25832;
        int esriCode2 = 25835;
        int epsg = 25833;
        proj4Projection1.InternalProjectionParametersString = (Proj4Projection.GetEsriParametersString(esriCode1));
        proj4Projection1.ExternalProjectionParametersString = (Proj4Projection.GetEpsgParametersString(epsg));
        proj4Projection1.Open();
        proj4Projection2.InternalProjectionParametersString = (Proj4Projection.GetEsriParametersString(esriCode2));
        proj4Projection2.ExternalProjectionParametersString = (Proj4Projection.GetEpsgParametersString(epsg));
        proj4Projection2.Open();
        // For example, ByggNr [101, 202] gives "101, 202", which is spliced into the IN clause of
        // all five queries.
        string str1 = string.Join(", ", ByggNr);
        // The LEFT JOINs keep a building that has no units or addresses as a row with empty unit
        // and address columns, so its building-level fields (type, floors, coordinates) are still
        // read.
        string sql1 = "SELECT DISTINCT BYGG.BYGNINGSNR, BRUKSENHET.ID, BRUKSENHET.BRUKSENHETSTYPEKODE, BRUKSENHET.ETASJEPLANKODE, BRUKSENHET.ETASJENR, BRUKSENHET.LOPENR,\r\n                                GATE.GATENAVN, GATE.GATENR, ADRESSE.HUSNR, ADRESSE.BOKSTAV, ADRESSE.UNDERNR, \r\n                                MATRIKKELENHET.KOMMUNEID, MATRIKKELENHET.GARDSNR, MATRIKKELENHET.BRUKSNR, BYGG.BYGNINGSTYPEKODE,\r\n\t                              BYGG.ANTALLETASJER, BYGG.NORD, BYGG.OST, BYGG.KOORDINATSYSTEMKODE, BYGG.ANTALLBOENHETER\r\n\t              FROM BYGG \r\n\t              LEFT JOIN BRUKSENHET ON BYGG.ID = BRUKSENHET.BYGGID\r\n                LEFT JOIN ADRESSE    ON BRUKSENHET.ADRESSEID = ADRESSE.ID\r\n\t              LEFT JOIN GATE       ON ADRESSE.GATEID = GATE.ID\r\n\t              LEFT JOIN MATRIKKELENHET ON ADRESSE.MATRIKKELENHETID = MATRIKKELENHET.ID\r\n\t              WHERE BYGG.BYGNINGSNR IN (" + str1 + ");";
        List<Hashtable> dataTable1;
        // A null table counts as failure; the connection's error text becomes the exception
        // handled by the catch block.
        if ((dataTable1 = matcon.GetDataTable(sql1)) == null)
          throw new Exception(matcon.GetErrors(true));
        int index1 = 0;
        int key;
        while (index1 < dataTable1.Count)
        {
          key = -1;
          // Preset to -1 so a row whose building number can't be read is grouped under -1, which
          // no valid building number matches.
          CommonUtils.CU.GetInt(dataTable1[index1]["BYGNINGSNR"], false, ref key);
          if (!_adresserForBygvsKey.ContainsKey(key))
            _adresserForBygvsKey.Add(key, new List<int>());
          _adresserForBygvsKey[key].Add(index1);
          checked { ++index1; }
        }
        // The abort check happens between queries so a long import can stop before the next
        // database round trip.
        lock (clsInMod.SignalLock)
        {
          if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
          {
            Avbryt = true;
            return false;
          }
        }
        // Only circuits of class 'Postkrets' are returned, and the inner joins drop buildings
        // whose units have no address or circuit.
        string sql2 = "SELECT DISTINCT BYGG.BYGNINGSNR, KRETS.KRETSNR, KRETS.KRETSNAVN\r\n                FROM BYGG \r\n\t              INNER JOIN BRUKSENHET ON BYGG.ID = BRUKSENHET.BYGGID\r\n                INNER JOIN ADRESSE    ON BRUKSENHET.ADRESSEID = ADRESSE.ID\r\n\t              INNER JOIN KRETSERFORADRESSE ON ADRESSE.ID = KRETSERFORADRESSE.ADRESSEID\r\n\t              INNER JOIN KRETS      ON KRETSERFORADRESSE.KRETSID = KRETS.ID\r\n\t              WHERE KRETS.CLASS = 'Postkrets' AND BYGG.BYGNINGSNR IN (" + str1 + ");";
        List<Hashtable> dataTable2;
        if ((dataTable2 = matcon.GetDataTable(sql2)) == null)
          throw new Exception(matcon.GetErrors(true));
        int index2 = 0;
        while (index2 < dataTable2.Count)
        {
          key = -1;
          CommonUtils.CU.GetInt(dataTable2[index2]["BYGNINGSNR"], false, ref key);
          if (!_postKretsForBygvsKey.ContainsKey(key))
            _postKretsForBygvsKey.Add(key, new List<int>());
          _postKretsForBygvsKey[key].Add(index2);
          checked { ++index2; }
        }
        lock (clsInMod.SignalLock)
        {
          if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
          {
            Avbryt = true;
            return false;
          }
        }
        // Only the four status codes ranked in the status selection below are fetched, and only
        // for rows of class 'BYGNING'.
        string sql3 = "SELECT DISTINCT BYGG.BYGNINGSNR, BYGNINGSTATUSHISTORIKK.BYGNINGSTATUSKODE, BYGNINGSTATUSHISTORIKK.DATO\r\n\t              FROM BYGG \r\n\t              INNER JOIN BYGNINGSTATUSHISTORIKK ON BYGG.ID = BYGNINGSTATUSHISTORIKK.BYGGID\r\n\t              WHERE BYGNINGSTATUSHISTORIKK.BYGNINGSTATUSKODE IN ('FA','IG','MB','TB') AND BYGG.BYGNINGSNR IN (" + str1 + ") AND BYGG.CLASS='BYGNING';";
        List<Hashtable> dataTable3;
        if ((dataTable3 = matcon.GetDataTable(sql3)) == null)
          throw new Exception(matcon.GetErrors(true));
        int index3 = 0;
        while (index3 < dataTable3.Count)
        {
          key = -1;
          CommonUtils.CU.GetInt(dataTable3[index3]["BYGNINGSNR"], false, ref key);
          if (!_status2ForBygvsKey.ContainsKey(key))
            _status2ForBygvsKey.Add(key, new List<int>());
          _status2ForBygvsKey[key].Add(index3);
          checked { ++index3; }
        }
        lock (clsInMod.SignalLock)
        {
          if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
          {
            Avbryt = true;
            return false;
          }
        }
        // Registered owners are reached through the unit's MATRIKKELENHET. The LEFT JOIN on KRETS,
        // together with the IS NULL test, keeps owners whose postal circuit id matches no circuit.
        string sql4 = "SELECT DISTINCT BYGG.BYGNINGSNR, BRUKSENHET.ID, PERSON.NAVN,\r\n                                PERSON.POSTADRESSELINJE1, PERSON.POSTADRESSELINJE2, PERSON.POSTADRESSELINJE3, \r\n\t\t\t\t                        PERSON.POSTPOSTKRETSID, KRETS.KRETSNAVN\r\n\t\t\t\t        FROM (BYGG\r\n                INNER JOIN BRUKSENHET ON BYGG.ID = BRUKSENHET.BYGGID\r\n                INNER JOIN MATRIKKELENHET ON BRUKSENHET.MATRIKKELENHETID = MATRIKKELENHET.ID\r\n                INNER JOIN TINGLYSTEIERFORHOLD ON MATRIKKELENHET.ID = TINGLYSTEIERFORHOLD.MATRIKKELENHETID\r\n                INNER JOIN PERSON ON TINGLYSTEIERFORHOLD.EIERID = PERSON.ID)\r\n             \t  LEFT JOIN KRETS ON PERSON.POSTPOSTKRETSID = KRETS.KRETSNR\r\n\t\t\t\t        WHERE (KRETS.CLASS IS NULL OR KRETS.CLASS = 'Postkrets') AND BYGG.BYGNINGSNR IN (" + str1 + ");";
        List<Hashtable> dataTable4;
        if ((dataTable4 = matcon.GetDataTable(sql4)) == null)
          throw new Exception(matcon.GetErrors(true));
        int index4 = 0;
        while (index4 < dataTable4.Count)
        {
          key = -1;
          CommonUtils.CU.GetInt(dataTable4[index4]["BYGNINGSNR"], false, ref key);
          if (!_tinglystEierIKommuneForBygvsKey.ContainsKey(key))
            _tinglystEierIKommuneForBygvsKey.Add(key, new List<int>());
          _tinglystEierIKommuneForBygvsKey[key].Add(index4);
          checked { ++index4; }
        }
        lock (clsInMod.SignalLock)
        {
          if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
          {
            Avbryt = true;
            return false;
          }
        }
        // Same shape as the registered-owner query, but over IKKETINGLYSTEIERFORHOLD; these rows
        // only fill gaps left by registered owners.
        string sql5 = "SELECT DISTINCT BYGG.BYGNINGSNR, BRUKSENHET.ID, PERSON.NAVN,\r\n                                PERSON.POSTADRESSELINJE1, PERSON.POSTADRESSELINJE2, PERSON.POSTADRESSELINJE3, \r\n\t\t\t\t                        PERSON.POSTPOSTKRETSID, KRETS.KRETSNAVN\r\n\t\t\t\t        FROM (BYGG \r\n\t              INNER JOIN BRUKSENHET ON BYGG.ID = BRUKSENHET.BYGGID\r\n\t              INNER JOIN MATRIKKELENHET ON BRUKSENHET.MATRIKKELENHETID = MATRIKKELENHET.ID\r\n\t\t\t\t        INNER JOIN IKKETINGLYSTEIERFORHOLD ON MATRIKKELENHET.ID = IKKETINGLYSTEIERFORHOLD.MATRIKKELENHETID\r\n\t\t\t\t        INNER JOIN PERSON ON IKKETINGLYSTEIERFORHOLD.EIERID = PERSON.ID)\r\n             \t  LEFT JOIN KRETS ON PERSON.POSTPOSTKRETSID = KRETS.KRETSNR\r\n\t\t\t\t        WHERE (KRETS.CLASS IS NULL OR KRETS.CLASS = 'Postkrets') AND BYGG.BYGNINGSNR IN (" + str1 + ");";
        List<Hashtable> dataTable5;
        if ((dataTable5 = matcon.GetDataTable(sql5)) == null)
          throw new Exception(matcon.GetErrors(true));
        int index5 = 0;
        while (index5 < dataTable5.Count)
        {
          key = -1;
          CommonUtils.CU.GetInt(dataTable5[index5]["BYGNINGSNR"], false, ref key);
          if (!_eierIkkeTinglystForBygvsKey.ContainsKey(key))
            _eierIkkeTinglystForBygvsKey.Add(key, new List<int>());
          _eierIkkeTinglystForBygvsKey[key].Add(index5);
          checked { ++index5; }
        }
        // Main pass: one output row per entry in ByggNr, in the same order.
        int index6 = 0;
        while (index6 < ByggNr.Count)
        {
          lock (clsInMod.SignalLock)
          {
            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
            {
              Avbryt = true;
              return false;
            }
          }
          key = ByggNr[index6];
          // Field layout: 0 building number, 1 address summary, 2 address marker, 6 and 7 circuit
          // number and name, 8 to 10 KOMMUNEID, GARDSNR and BRUKSNR, 11 building type, 12 floors,
          // 13 earliest status date, 14 and 15 north and east, 16 ANTALLBOENHETER, 17 status.
          // Fields 3 to 5 and 18 to 21 stay empty here.
          string[] strArray = new string[22];
          for (int i = 0; i < strArray.Length; i++)
            strArray[i] = "";
          // The array is added before it is filled; because deler holds the same array object, the
          // later writes still land in deler.
          deler.Add(strArray);
          strArray[0] = key.ToString();
          // The inner dictionaries are replaced rather than merged, so they hold only what this
          // building's rows produce.
          BrENummer[key] = new Dictionary<int, string>();
          BrENavn[key] = new Dictionary<int, string>();
          BrEAdresse[key] = new Dictionary<int, string>();
          BrEType[key] = new Dictionary<int, string>();
          // This per-building scratch state must be cleared, or one building's addresses would
          // leak into the next building's summary and address count.
          _adresser.Clear();
          _boligAdresserIDenneByg.Clear();
          AdresserIDenneByg.Clear();
          if (_adresserForBygvsKey.ContainsKey(key))
          {
            foreach (int index7 in _adresserForBygvsKey[key])
            {
              Hashtable hashtable = dataTable1[index7];
              Adresse adresse = new Adresse();
              adresse.Gatenummer = 0;
              adresse.Gatenavn = "";
              adresse.Husnummer = 0;
              adresse.Bokstav = "";
              adresse.Undernummer = 0;
              string str2 = "";
              int num1 = 0;
              // The unit ID becomes the key of every per-unit dictionary for this building.
              CommonUtils.CU.GetInt(hashtable["ID"], false, ref num1);
              string str3 = "";
              CommonUtils.CU.GetString(hashtable["GATENAVN"], false, ref str3);
              string str4 = str3.Trim();
              if (str4.Length > 0)
                adresse.Gatenavn = str4;
              int num2 = 0;
              CommonUtils.CU.GetInt(hashtable["GATENR"], false, ref num2);
              if (num2 > 0)
                adresse.Gatenummer = num2;
              int num3 = 0;
              CommonUtils.CU.GetInt(hashtable["HUSNR"], false, ref num3);
              if (num3 > 0)
                adresse.Husnummer = num3;
              string str5 = "";
              CommonUtils.CU.GetString(hashtable["BOKSTAV"], false, ref str5);
              string str6 = str5.Trim();
              // A letter of "0" is treated as no letter, and letters are stored upper-cased so "a"
              // and "A" collapse into one entry.
              if (str6.Length > 0 && str6 != "0")
                adresse.Bokstav = str6.ToUpper();
              // The street label is the name when present, otherwise the street number in
              // brackets, for example "[12]". It stays empty when neither is set.
              if (adresse.Gatenavn.Length > 0)
                str2 = adresse.Gatenavn;
              else if (adresse.Gatenummer > 0)
                str2 = "[" + adresse.Gatenummer.ToString() + "]";
              int num4 = 0;
              CommonUtils.CU.GetInt(hashtable["UNDERNR"], false, ref num4);
              if (num4 > 0)
                adresse.Undernummer = num4;
              // Given street label S, house 5 and letter A, this gives "S 5 A". With no letter,
              // the trailing space is trimmed to "S 5".
              string str7 = str2 + " " + adresse.Husnummer.ToString() + " " + adresse.Bokstav;
              string str8 = str7.Trim();
              AdresserIDenneByg[str8] = true;
              string empty1 = string.Empty;
              CommonUtils.CU.GetString(hashtable["ETASJEPLANKODE"], false, ref empty1);
              string str9 = empty1.Trim();
              int num5 = -1;
              CommonUtils.CU.GetInt(hashtable["ETASJENR"], false, ref num5);
              int num6 = -1;
              CommonUtils.CU.GetInt(hashtable["LOPENR"], false, ref num6);
              // A unit number needs all three parts. For example, floor plan code "H", ETASJENR 1
              // and LOPENR 2 give "H0102". It is stored temporarily as "address *** H0102" so the
              // prefix can be decided once all rows are read.
              if (str9.Length > 0 && num5 >= 0 && num6 >= 0)
              {
                string b = str9 + num5.ToString("00") + num6.ToString("00");
                BrENummer[key][num1] = str8 + " *** " + b;
              }
              string empty2 = string.Empty;
              CommonUtils.CU.GetString(hashtable["BRUKSENHETSTYPEKODE"], false, ref empty2);
              string str10 = empty2.Trim();
              if (str10.Length > 0)
                BrEType[key][num1] = str10;
              // Fields 8 to 16 are building-level but appear on every unit row; each positive
              // value overwrites the last, so the last row with a positive value wins.
              int num7 = 0;
              CommonUtils.CU.GetInt(hashtable["KOMMUNEID"], false, ref num7);
              if (num7 > 0)
                strArray[8] = num7.ToString();
              int num8 = 0;
              CommonUtils.CU.GetInt(hashtable["GARDSNR"], false, ref num8);
              if (num8 > 0)
                strArray[9] = num8.ToString();
              int num9 = 0;
              CommonUtils.CU.GetInt(hashtable["BRUKSNR"], false, ref num9);
              if (num9 > 0)
                strArray[10] = num9.ToString();
              int num10 = 0;
              CommonUtils.CU.GetInt(hashtable["BYGNINGSTYPEKODE"], false, ref num10);
              if (num10 > 0)
                strArray[11] = num10.ToString();
              int num11 = 0;
              CommonUtils.CU.GetInt(hashtable["ANTALLETASJER"], false, ref num11);
              if (num11 > 0)
                strArray[12] = num11.ToString();
              double result1 = 0.0;
              CommonUtils.CU.GetDouble(hashtable["NORD"], false, ref result1);
              double result2 = 0.0;
              CommonUtils.CU.GetDouble(hashtable["OST"], false, ref result2);
              int result3 = 0;
              CommonUtils.CU.GetInt(hashtable["KOORDINATSYSTEMKODE"], false, ref result3);
              Proj4Projection proj4Projection;
              // Any coordinate system code other than 22 or 25 leaves the coordinates as read,
              // without conversion.
              if (result3 == 22)
                proj4Projection = proj4Projection1;
              else if (result3 == 25)
                proj4Projection = proj4Projection2;
              else
                proj4Projection = null;
              if (proj4Projection != null && (result2 != 0.0 || result1 != 0.0))
              {
                // The projection takes east as X and north as Y, so the arguments are passed east
                // first and the results are mapped back the same way.
                Vertex vertex = proj4Projection.ConvertToExternalProjection(result2, result1);
                result2 = vertex.X;
                result1 = vertex.Y;
              }
              // A 0,0 pair is treated as no coordinate and leaves fields 14 and 15 empty. The
              // values are written with one decimal in the current culture's format.
              if (result2 != 0.0 || result1 != 0.0)
              {
                strArray[14] = result1.ToString("0.0");
                strArray[15] = result2.ToString("0.0");
              }
              int result4 = 0;
              CommonUtils.CU.GetInt(hashtable["ANTALLBOENHETER"], false, ref result4);
              if (result4 > 0)
                strArray[16] = result4.ToString();
              _adresser.Add(adresse);
            }
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            // With one distinct address, the prefix is redundant and only the code after the
            // marker is kept ("S 5 A *** H0102" becomes "H0102"). Otherwise the marker is replaced
            // by a space ("S 5 A H0102"). Units without a unit number never entered BrENummer.
            if (AdresserIDenneByg.Count == 1)
            {
              foreach (KeyValuePair<int, string> keyValuePair in BrENummer[key])
              {
                int length = keyValuePair.Value.IndexOf(" *** ");
                dictionary.Add(keyValuePair.Key, keyValuePair.Value.Substring(length + 5));
              }
            }
            else
            {
              foreach (KeyValuePair<int, string> keyValuePair in BrENummer[key])
                dictionary.Add(keyValuePair.Key, keyValuePair.Value.Replace(" *** ", " "));
            }
            BrENummer[key] = dictionary;
            // Addresses with neither a street name nor a street number are left out of the
            // summary. Street numbers get a "**" prefix so they can't collide with a real street
            // name.
            foreach (Adresse adresse in _adresser)
            {
              string gateKey;
              if (adresse.Gatenavn.Length > 0)
              {
                gateKey = adresse.Gatenavn;
              }
              else
              {
                if (adresse.Gatenummer <= 0)
                  continue;
                gateKey = "**" + adresse.Gatenummer.ToString();
              }
              if (!_boligAdresserIDenneByg.ContainsKey(gateKey))
                _boligAdresserIDenneByg.Add(gateKey, new Dictionary<int, Dictionary<string, bool>>());
              if (!_boligAdresserIDenneByg[gateKey].ContainsKey(adresse.Husnummer))
                _boligAdresserIDenneByg[gateKey].Add(adresse.Husnummer, new Dictionary<string, bool>());
              // A blank placeholder records a house with no letter, so the house number still
              // appears in the summary.
              string key1 = adresse.Bokstav.Length > 0 ? adresse.Bokstav : " ";
              if (!_boligAdresserIDenneByg[gateKey][adresse.Husnummer].ContainsKey(key1))
                _boligAdresserIDenneByg[gateKey][adresse.Husnummer].Add(key1, true);
            }
            // The summary is written as "street houses; street houses". For example, S with house
            // 3 and house 5 with letters A, B, C gives "S 3, 5 A-C".
            _sb.Clear();
            foreach (KeyValuePair<string, Dictionary<int, Dictionary<string, bool>>> keyValuePair1 in _boligAdresserIDenneByg)
            {
              if (_sb.Length > 0)
                _sb.Append("; ");
              string key2 = keyValuePair1.Key;
              if (key2.StartsWith("**"))
                _sb.Append("[" + key2.Substring(2) + "] ");
              else
                _sb.Append(key2 + " ");
              // House numbers are sorted ascending within each street.
              List<int> list1 = new List<int>(keyValuePair1.Value.Keys);
              list1.Sort();
              int index8 = 0;
              while (index8 < list1.Count)
              {
                if (index8 > 0)
                  _sb.Append(", ");
                StringBuilder sb = _sb;
                sb.Append(list1[index8].ToString());
                List<string> list2 = new List<string>(keyValuePair1.Value[list1[index8]].Keys);
                list2.Sort();
                // Blank placeholders at the front of the sorted letters are dropped, so a house
                // with no letter shows only its number.
                while (list2.Count > 0 && list2[0] == " ")
                  list2.RemoveAt(0);
                if (list2.Count != 0)
                {
                  _sb.Append(" ");
                  // One letter is shown as is; several collapse to a first-to-last range such as
                  // "A-C", without listing the letters between.
                  if (list2.Count == 1)
                  {
                    _sb.Append(list2[0]);
                  }
                  else
                  {
                    _sb.Append(list2[0]);
                    _sb.Append("-");
                    _sb.Append(list2[list2.Count - 1]);
                  }
                }
                checked { ++index8; }
              }
            }
            strArray[1] = _sb.ToString();
            // The marker is set only when the building had at least one address row.
            strArray[2] = "***ADRESSE OK***";
          }
          if (_postKretsForBygvsKey.ContainsKey(key))
          {
            // When several circuit rows exist, each positive number and non-empty name overwrites
            // the previous one, so the last row wins.
            foreach (int index9 in _postKretsForBygvsKey[key])
            {
              Hashtable hashtable = dataTable2[index9];
              int result = 0;
              CommonUtils.CU.GetInt(hashtable["KRETSNR"], false, ref result);
              if (result > 0)
                strArray[6] = result.ToString();
              string empty = string.Empty;
              CommonUtils.CU.GetString(hashtable["KRETSNAVN"], false, ref empty);
              string str = empty.Trim();
              if (str.Trim().Length > 0)
                strArray[7] = str;
            }
          }
          // "--" is written to field 17 when no status row is found.
          string str11 = "--";
          if (_status2ForBygvsKey.ContainsKey(key))
          {
            bool flag2 = false;
            DateTime dateTime1 = DateTime.MaxValue;
            foreach (int index10 in _status2ForBygvsKey[key])
            {
              Hashtable hashtable = dataTable3[index10];
              DateTime result1 = DateTime.MinValue;
              CommonUtils.CU.GetDateTime(hashtable["DATO"], false, ref result1);
              string result2 = "--";
              CommonUtils.CU.GetString(hashtable["BYGNINGSTATUSKODE"], false, ref result2);
              // Until a dated row is seen, undated rows are ranked so that a later code in the
              // order IG, MB, FA, TB replaces an earlier one. For example, undated rows MB then IG
              // leave "MB".
              if (!flag2)
              {
                switch (result2)
                {
                  case "IG":
                    if (str11 == "--")
                    {
                      str11 = result2;
                      break;
                    }
                    break;
                  case "MB":
                    if (str11 == "--" || str11 == "IG")
                    {
                      str11 = result2;
                      break;
                    }
                    break;
                  case "FA":
                    if (str11 == "--" || str11 == "IG" || str11 == "MB")
                    {
                      str11 = result2;
                      break;
                    }
                    break;
                  case "TB":
                    if (str11 == "--" || str11 == "IG" || str11 == "MB" || str11 == "FA")
                    {
                      str11 = result2;
                      break;
                    }
                    break;
                }
              }
              // A readable date replaces the status whenever it is earlier than any seen so far,
              // so the earliest dated row decides. After the first dated row, the ranking above is
              // skipped for the remaining rows.
              if (result1 > DateTime.MinValue && result1 < dateTime1)
              {
                flag2 = true;
                dateTime1 = result1;
                str11 = result2;
              }
            }
            // The earliest date is written as yyyyMMdd; field 13 stays empty when no row had a
            // date.
            if (dateTime1 < DateTime.MaxValue)
              strArray[13] = dateTime1.Year.ToString("D4") + dateTime1.Month.ToString("D2") + dateTime1.Day.ToString("D2");
          }
          strArray[17] = str11;
          // Registered owners are processed first, so their names and addresses take precedence
          // over unregistered owners of the same unit.
          if (_tinglystEierIKommuneForBygvsKey.ContainsKey(key))
          {
            foreach (int index11 in _tinglystEierIKommuneForBygvsKey[key])
            {
              Hashtable hashtable = dataTable4[index11];
              int num = 0;
              CommonUtils.CU.GetInt(hashtable["ID"], false, ref num);
              string str12 = "";
              CommonUtils.CU.GetString(hashtable["NAVN"], false, ref str12);
              string str13 = str12.Trim();
              // The shared builder is reset here because it still holds the address summary or the
              // previous owner's address.
              _sb.Length = 0;
              string empty1 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE1"], false, ref empty1);
              string str14 = empty1.Trim();
              if (str14.Length > 0)
                _sb.Append(str14);
              string empty2 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE2"], false, ref empty2);
              string str15 = empty2.Trim();
              if (str15.Length > 0)
              {
                if (_sb.Length > 0)
                  _sb.Append(", ");
                _sb.Append(str15);
              }
              string empty3 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE3"], false, ref empty3);
              string str16 = empty3.Trim();
              if (str16.Length > 0)
              {
                if (_sb.Length > 0)
                  _sb.Append(", ");
                _sb.Append(str16);
              }
              else
              {
                string empty4 = string.Empty;
                CommonUtils.CU.GetString(hashtable["POSTPOSTKRETSID"], false, ref empty4);
                string str17 = empty4.Trim();
                if (str17.Length > 0)
                {
                  if (_sb.Length > 0)
                    _sb.Append(", ");
                  _sb.Append(str17);
                  string empty5 = string.Empty;
                  CommonUtils.CU.GetString(hashtable["KRETSNAVN"], false, ref empty5);
                  string str18 = empty5.Trim();
                  if (str18.Length > 0)
                  {
                    _sb.Append(" ");
                    _sb.Append(str18);
                  }
                }
              }
              string str19 = _sb.ToString().Trim();
              // Several owners of one unit are joined with "; ". A name already contained in the
              // text is skipped, so duplicate rows add nothing; the test is a substring match.
              if (!BrENavn[key].ContainsKey(num))
                BrENavn[key][num] = "";
              if (str13.Length > 0 && !BrENavn[key][num].Contains(str13))
              {
                if (BrENavn[key][num].Length > 0)
                  BrENavn[key][num] += "; ";
                BrENavn[key][num] += str13;
              }
              if (!BrEAdresse[key].ContainsKey(num))
                BrEAdresse[key][num] = "";
              if (str19.Length > 0 && !BrEAdresse[key][num].Contains(str19))
              {
                if (BrEAdresse[key][num].Length > 0)
                  BrEAdresse[key][num] += "; ";
                BrEAdresse[key][num] += str19;
              }
            }
          }
          if (_eierIkkeTinglystForBygvsKey.ContainsKey(key))
          {
            foreach (int index12 in _eierIkkeTinglystForBygvsKey[key])
            {
              Hashtable hashtable = dataTable5[index12];
              int num = 0;
              CommonUtils.CU.GetInt(hashtable["ID"], false, ref num);
              string str20 = "";
              CommonUtils.CU.GetString(hashtable["NAVN"], false, ref str20);
              string str21 = str20.Trim();
              _sb.Length = 0;
              string empty1 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE1"], false, ref empty1);
              string str22 = empty1.Trim();
              if (str22.Length > 0)
                _sb.Append(str22);
              string empty2 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE2"], false, ref empty2);
              string str23 = empty2.Trim();
              if (str23.Length > 0)
              {
                if (_sb.Length > 0)
                  _sb.Append(", ");
                _sb.Append(str23);
              }
              string empty3 = string.Empty;
              CommonUtils.CU.GetString(hashtable["POSTADRESSELINJE3"], false, ref empty3);
              string str24 = empty3.Trim();
              if (str24.Length > 0)
              {
                if (_sb.Length > 0)
                  _sb.Append(", ");
                _sb.Append(str24);
              }
              else
              {
                string empty4 = string.Empty;
                CommonUtils.CU.GetString(hashtable["POSTPOSTKRETSID"], false, ref empty4);
                string str25 = empty4.Trim();
                if (str25.Length > 0)
                {
                  if (_sb.Length > 0)
                    _sb.Append(", ");
                  _sb.Append(str25);
                  string empty5 = string.Empty;
                  CommonUtils.CU.GetString(hashtable["KRETSNAVN"], false, ref empty5);
                  string str26 = empty5.Trim();
                  if (str26.Length > 0)
                  {
                    _sb.Append(" ");
                    _sb.Append(str26);
                  }
                }
              }
              string str27 = _sb.ToString().Trim();
              // Unregistered owner data fills only a unit whose name or address is missing or
              // empty, so it never overrides registered owners.
              if (str21.Length > 0 && (!BrENavn[key].ContainsKey(num) || BrENavn[key][num].Length == 0))
                BrENavn[key][num] = str21;
              if (str27.Length > 0 && (!BrEAdresse[key].ContainsKey(num) || BrEAdresse[key][num].Length == 0))
                BrEAdresse[key][num] = str27;
            }
          }
          checked { ++index6; }
        }
      }
      catch (Exception ex)
      {
        // On any exception, a progress message and the error are queued together under the signal
        // lock, and the method returns false without setting Avbryt.
        lock (clsInMod.SignalLock)
        {
          Signal.MsgQueue.Enqueue(new typProgress("Matrikkel Import", "Lasting av data fra matrikkel avbrutt pga feil", 0.0f, TimeSpan.Zero, false));
          CommonUtils.CU.SetError(Signal.ErrorQueue, ex, "Feil ved lasting av data fra matrikkel", ModName);
        }
        flag = false;
      }
      finally
      {
        // The finally block also runs on the early abort returns, so both projections are closed
        // on every exit path.
        proj4Projection1.Close();
        proj4Projection2.Close();
      }
      return flag;
    }
  }
}
