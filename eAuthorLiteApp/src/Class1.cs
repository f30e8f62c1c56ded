/*
 * Keeps a record of dates and activation state for the application in the file ea.dat under the
 * application's base directory, stored as one efClass written with BinaryFormatter. scc creates
 * the file with blank dates, but only if the file does not yet exist. acc reads the file; if the
 * dates are still blank it stamps today's date through sec, then computes diffdate from the stored
 * start date and rewrites the record through swc. UpdateActivation replaces the record with an
 * activation flag and key, and resets both dates to today. Each method opens and closes its own
 * FileStream, so calls share state only through the file and the fgprocess fields that acc fills.
 */
using System;
using System.Security.Principal;
using System.Windows;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;



namespace eAuthorLiteApp
{
    [Serializable()]
    public class efClass
    {
        public int signature;
        /// <summary>
        /// Start date as a two-digit day, two-digit month and four-digit year (eight characters),
        /// or eight spaces while the record has not been stamped.
        /// </summary>
        public String ldate;
        public String unm;
        /// <summary>
        /// Date of the most recent rewrite, in the same eight-character form, and also eight spaces
        /// when the record is unstamped.
        /// </summary>
        public String rdate;
        public bool aflag;
        /// <summary>
        /// Stored activation key; UpdateActivation puts the part of the Windows user name before
        /// the last backslash in front of it.
        /// </summary>
        public String actkey;
       
    }

    /// <summary>
    /// Limits what deserialization of ea.dat will create: efClass's full type name maps to efClass,
    /// and any other type name it is asked for throws SerializationException, which the callers'
    /// catch blocks handle.
    /// </summary>
    sealed class efClassBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(efClass).FullName)
                return typeof(efClass);
            throw new SerializationException("Unexpected type in data file: " + typeName);
        }
    }

  
    public class fgprocess
    {
        /// <summary>
        /// Filled by acc from the stored record and written back to the file by swc.
        /// </summary>
        public bool activateflag;
        public String activationkey;
        /// <summary>
        /// Set by acc to 15 minus the whole days elapsed since the start date; it goes negative
        /// once more than 15 days have passed.
        /// </summary>
        public int diffdate;
        public String basedir;

        public fgprocess()
        {
            // basedir is joined directly to "ea.dat", so it must end with a directory separator.
            basedir = ((App)App.Current).basedirectory;
        }

        /// <summary>
        /// Writes fgob and then closes the stream, so the callers' later Close calls have no
        /// further effect.
        /// </summary>
        public void fgSerialize(Stream stream, efClass fgob)
        {


            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(stream, fgob);
            stream.Close();

        }

        public efClass fgDeserialize(Stream stream)
        {
            efClass st;
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new efClassBinder();
            st = (efClass)bf.Deserialize(stream);
            stream.Close();
            return st;
        }


        public bool scc()
        {

            String fn = basedir + @"ea.dat";
            efClass efob = null;
            FileStream fc = null;

            try
            {
                // CreateNew throws if ea.dat already exists, so this method never overwrites an
                // existing record; it returns false instead.
                fc = new FileStream(fn, FileMode.CreateNew);
            }
            catch (Exception e)
            {
                return false;
            }

            efob = new efClass();
            // Eight spaces mark a date as not yet stamped, and sec and acc test for exactly this
            // value.
            efob.ldate = "        ";
            efob.rdate = "        ";
            try
            {
                fgSerialize(fc, efob);

            }
            catch (Exception e)
            {
                return false;
            }
            fc.Close();
            return true;

        }


        /// <summary>
        /// Stamps a freshly created record: only when both stored dates are still the blank
        /// placeholder does it overwrite ea.dat with today as both dates.
        /// </summary>
        public bool sec()
        {

            String fn = basedir + @"ea.dat";
            efClass efob = null;
            FileStream fc = null;

            try
            {
                fc = new FileStream(fn, FileMode.Open);
                efob = fgDeserialize(fc);
                fc.Close();
            }
            catch (Exception e)
            {
                if (fc != null)
                    fc.Close();

                return false;
            }


            String cds = efob.ldate;
            String cre = efob.rdate;
            // A readable record with only one blank date, or with two non-blank dates, is deleted
            // and reported as false.
            if (cds != "        " || cre != "        ")
            {
                File.Delete(basedir + @"ea.dat");
                return false;
            }


            fc = new FileStream(fn, FileMode.Create);

            efob = new efClass();
            DateTime td = DateTime.Now.Date;
            
       

            // Day and month are padded to two digits and the year to four, so day 5 of month 3
            // gives "0503" followed by the year; acc later splits this string at offsets 0, 2 and
            // 4.
            String d = td.Day.ToString();
            d = d.Length == 1 ? d.PadLeft(2, '0') : d;
            String mo = td.Month.ToString();
            mo = mo.Length == 1 ? mo.PadLeft(2, '0') : mo;
            String y = td.Year.ToString();
            y = y.PadLeft(4, '0');

            String d1 = d;
            String mo1 = mo;
            String y1 = y;

            efob.ldate = d + mo + y;
            efob.rdate = d1 + mo1 + y1;

       

            try
            {
                fgSerialize(fc, efob);

            }
            catch (Exception e)
            {
                fc.Close();

                return false;
            }
            fc.Close();
            return true;

        }
       

        /// <summary>
        /// Rewrites ea.dat with the given date kept as ldate, today as rdate, and the current
        /// activateflag and activationkey, so those fields must be loaded before this is called.
        /// </summary>
        private bool swc(DateTime ldate)
        {

            String fn = basedir + @"ea.dat";
            efClass efob = null;
            FileStream fc = null;
            
            try
            {
                fc = new FileStream(fn, FileMode.Create);
            }
            catch (Exception e)
            {
                return false;
            }
            efob = new efClass();
            efob.aflag = activateflag;
            WindowsIdentity cruser = WindowsIdentity.GetCurrent();
            int index;
            String bud;
            String d, mo, y;
            DateTime td;
            String d1, mo1, y1;
            index = cruser.Name.LastIndexOf(@"\");
            bud = cruser.Name.Substring(0, index);
            efob.actkey = activationkey;
            d = ldate.Day.ToString();
            d = d.Length == 1 ? d.PadLeft(2, '0') : d;
            mo = ldate.Month.ToString();
            mo = mo.Length == 1 ? mo.PadLeft(2, '0') : mo;
            y = ldate.Year.ToString();
            y = y.PadLeft(4, '0');


            td = DateTime.Now.Date;
            d1 = td.Day.ToString();
            d1 = d1.Length == 1 ? d1.PadLeft(2, '0') : d1;
            mo1 = td.Month.ToString();
            mo1 = mo1.Length == 1 ? mo1.PadLeft(2, '0') : mo1;
            y1 = td.Year.ToString();
            y1 = y1.PadLeft(4, '0');
            efob.ldate = d + mo + y;
            efob.rdate = d1 + mo1 + y1;
            
            try
            {
                fgSerialize(fc, efob);

            }
            catch (Exception e)
            {
                return false;

            }
            fc.Close();

            return true;
        }


        /// <summary>
        /// Loads the record, stamps it if needed, sets activateflag, activationkey and diffdate,
        /// then rewrites the file through swc; returns false if the file cannot be read or a date
        /// cannot be parsed.
        /// </summary>
        public bool acc()
        {
            String fn = basedir + @"ea.dat";
            efClass efob = null;
            FileStream fc = null;

            try
            {
                fc = new FileStream(fn, FileMode.Open);
                efob = fgDeserialize(fc);
            }
            catch (Exception e)
            {
                MessageBox.Show("1: "+e.Message);
                
                return false;
            }

            String cds = efob.ldate;
            String cre = efob.rdate;

            if (cds == "        " || cre == "        ")
            {
                // fc is closed first so that sec can open and rewrite the file; afterwards the
                // file is reopened and read again.
                fc.Close();
                bool r = sec();
                if (!r)
                    return r;
                fc = new FileStream(fn, FileMode.Open);
                efob = fgDeserialize(fc);
                cds = efob.ldate;
                cre = efob.rdate;
            }



            DateTime td = DateTime.Now.Date;
        
            int d = 0, mo = 0, y = 0;
            try
            {
                // The day is read from offset 0, the month from offset 2, and everything from
                // offset 4 on as the year, which matches the layout written by sec and swc.
                d = Int32.Parse(cds.Substring(0, 2));
                mo = Int32.Parse(cds.Substring(2, 2));
                y = Int32.Parse(cds.Substring(4));
            }
            catch (Exception e)
            {
                fc.Close();
                MessageBox.Show("2: "+e.Message);
                
                return false;
            }
            DateTime lad = new DateTime(y, mo, d);
            int d1 = 0, mo1 = 0, y1 = 0;
            try
            {
                d1 = Int32.Parse(cre.Substring(0, 2));
                mo1 = Int32.Parse(cre.Substring(2, 2));
                y1 = Int32.Parse(cre.Substring(4));
            }
            catch (Exception e)
            {
                fc.Close();
                return false;
            }

            activateflag = efob.aflag;
            activationkey = efob.actkey;

            DateTime rad = new DateTime(y1, mo1, d1);

             fc.Close();


             // Counts whole days from the start date up to today, one AddDays step at a time: a
             // start date 3 days before today gives count 3 and diffdate 12, and a start date
             // after today leaves count 0 and diffdate 15.
             DateTime st = lad;
             int count = 0;
             while (st<td)
             {
                 st=st.AddDays(1);
                 count++;
             }
             diffdate = 15 - count;


           
                   // The record is written again with the same start date and today as rdate, and
                   // acc returns swc's result.
                   return swc(lad);

        }

        /// <summary>
        /// Returns the value computed by the last acc call on this instance, or 0 if acc has not
        /// run yet.
        /// </summary>
        public int GetTrialDays()
        {
            return diffdate;
        }


        /// <summary>
        /// Reads ea.dat only to check that it opens and deserializes, then replaces it with a
        /// record whose two dates are both today, so acc counts from today afterwards.
        /// </summary>
        public bool UpdateActivation(bool activate, String activationkey)
        {
            String fn = basedir + @"ea.dat";
            efClass efob = null;
            FileStream fc = null;

            try
            {
                fc = new FileStream(fn, FileMode.Open);
                efob = fgDeserialize(fc);
            }
            catch (Exception e)
            {
                return false;
            }

            String cds = efob.ldate;
            fc.Close();
            try
            {
                fc = new FileStream(fn, FileMode.Create);
            }
            catch (Exception e)
            {
                return false;
            }
            efob = new efClass();

            DateTime td = DateTime.Now.Date;

            String d = td.Day.ToString();
            d = d.Length == 1 ? d.PadLeft(2, '0') : d;
            String mo = td.Month.ToString();
            mo = mo.Length == 1 ? mo.PadLeft(2, '0') : mo;
            String y = td.Year.ToString();
            y = y.PadLeft(4, '0');

            String d1 = d;
            String mo1 = mo;
            String y1 = y;

            efob.ldate = d + mo + y;
            efob.rdate = d1 + mo1 + y1;
            

            WindowsIdentity cruser = WindowsIdentity.GetCurrent();
            int index;
            String bud;
            index = cruser.Name.LastIndexOf(@"\");
            bud = cruser.Name.Substring(0, index);

            efob.aflag = activate;
            efob.actkey = bud + @"\" + activationkey;
      

            try
            {
                fgSerialize(fc, efob);

            }
            catch (Exception e)
            {
                return false;
            }

            fc.Close();
            return true;

        }
    }
}
