/*
 * Prepares a folder of HTML slide pages for a SCORM-style package by editing their markup as plain
 * text. SetLiteVersionSCORM walks the anchors in outline.html and treats each GoToSld( target as a
 * slide file. It passes each slide in turn to AddLiteVersionSCORM, RestructVideos and
 * ProcessVideoShapes, raising processcheck after each slide but the last, and then rewrites
 * Script.js through ProcessLiteVersionScripts. SetLiteVersionSCORM also stores processfolder,
 * VideoFilesCount and mvfiles, which the later steps and CheckBulletsInCSS read, so it has to run
 * first. Every page goes through ReadFile and WriteFile, one byte per character.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrisaLix
{
    /// <summary>
    /// Signature of the progress event; Onprocesscheck puts the current value in the args'
    /// ProcessCurrentValue.
    /// </summary>
    public delegate void QuizProcessDelegate( object sender, QuizProcessCheckArgs e );

	public class GenProcess
	{
		/// <summary>
		/// Onprocesscheck invokes this directly, so a subscriber must be attached before
		/// SetLiteVersionSCORM finishes its first slide.
		/// </summary>
		public event QuizProcessDelegate processcheck;

		public int processWt;
		bool qef = false;
		int quizInstrCnt = 0;
        /// <summary>
        /// Base progress value; SetLiteVersionSCORM reports it plus a share of 45 as slides finish.
        /// </summary>
        public int qpchkvalue = 0;
        public string ErrorMessage;
        List<int> corOpt, maxOpt;
        string[] slideFiles;
        List<string> Coa;
        List<List<int>> CorMatch;
        public List<string> VFilelist;
        int QuizSlides = 0, QuizSlidePos = 0, QuizSlideCnt = 0, FillInBlankSlides = 0, Matchslides = 0, FillBPos = 0, MatchPos = 0, ScoreSlidesPos = 0;
        /// <summary>
        /// Parallel lists filled by CheckBulletsInCSS: entry i of cssIDName is a selector name and
        /// entry i of cssBullets is the character after its bullet marker.
        /// </summary>
        List<string> cssIDName;
        List<char> cssBullets;
        /// <summary>
        /// Slide folder recorded by SetLiteVersionSCORM; CheckBulletsInCSS reads the stylesheet
        /// from it and AddLiteVersionSCORM copies movie files into it.
        /// </summary>
        string processfolder;
        /// <summary>
        /// While this is zero, both script rewriters prepend StopMedia and PlayMedia helpers.
        /// </summary>
        public int VideoFilesCount = 0;
        public bool LinkVideoflag = false;
        /// <summary>
        /// Per-slide media paths in slide order, replaced by the list given to SetLiteVersionSCORM;
        /// an empty or null entry means the slide has no media.
        /// </summary>
        public List<string> mvfiles = new List<string>();

		/// <summary>
		/// Wraps pvalue in a new args object and raises processcheck synchronously.
		/// </summary>
		public void Onprocesscheck(int pvalue)
		{
			QuizProcessDelegate handler = processcheck;
			QuizProcessCheckArgs e = new QuizProcessCheckArgs();
            e.ProcessCurrentValue = pvalue;
			handler(this, e);
		}

        /// <summary>
        /// Returns the slide paths named by GoToSld( links in folder's outline.html, in anchor
        /// order, each prefixed with folder and a backslash. The scan cuts the text forward after
        /// each anchor, passing over anchors with no href in the tag, an unclosed href value or no
        /// GoToSld(. SetLiteVersionSCORM repeats this scan but acts on each slide instead of
        /// collecting it.
        /// </summary>
        public List<string> GetSlides( string folder)
        {
            List<string> presentationSlides = new List<string>();
            string htmlFile = folder + "\\" + "outline.html";
            string htmlcontent = ReadFile(htmlFile);

            bool fl = true;
            int otlhpos = 0;
            do
            {
                int hpos = htmlcontent.IndexOf("<a");
                if(hpos < 0)
                {
                    break;
                }
                // spos is counted from the anchor start; the href value begins at spos + 6, the
                // length of href=".
                int spos = htmlcontent.Substring(hpos).IndexOf("href=\"");
                // An href past the end of this tag belongs to a later anchor.
                if(spos < 0 || spos > htmlcontent.Substring(hpos).IndexOf(">"))
                {
                    // Dropping the two characters of "<a" makes the next IndexOf find a later
                    // anchor rather than this one.
                    otlhpos += hpos + 2;
                    htmlcontent = htmlcontent.Substring(hpos + 2);
                    continue;
                }
                int epos = htmlcontent.Substring(hpos).Substring(spos + 6).IndexOf("\"");
                if(epos < 0)
                {
                    otlhpos += hpos + 2;
                    htmlcontent = htmlcontent.Substring(hpos + 2);
                    continue;
                }
                string lstr = htmlcontent.Substring(hpos).Substring(spos + 6).Substring(0, epos);
                int lstart = lstr.IndexOf("GoToSld(");
                if(lstart >= 0)
                {
                    int lend = lstr.Substring(lstart + 9).IndexOf(")");
                    if(lend >= 0)
                    {
                        // lstart + 9 skips "GoToSld(" and one opening quote, and the length lend -
                        // 1 drops the closing quote. Example: lstr "GoToSld('slide0001.html')" has
                        // lstart 0 and lend 15, so the result is "slide0001.html".
                        string redirectfile = folder + "\\" + lstr.Substring(lstart + 9, lend - 1);
                        presentationSlides.Add(redirectfile);
                    }
                }

                // Cutting the text at this anchor's "</a>" moves the scan past it; "</a>" does not
                // contain "<a", so the next search finds the following anchor.
                int cpos = htmlcontent.Substring(hpos).IndexOf("</a>");
                htmlcontent = htmlcontent.Substring(hpos + cpos);
                otlhpos += hpos + cpos;
            } while (fl);

            return presentationSlides;
        }

        /// <summary>
        /// Rewrites a script file in place, line by line. A line starting with a tab and
        /// s.posWidth= or s.posHeight= is replaced by an assignment from cltWidth or cltHeight. A
        /// g_showAnimation declaration is kept and is followed by a line that sets it to true.
        /// </summary>
        void ProcessLiteVersionScripts(string sf, bool publish)
        {
            StreamReader outf = new StreamReader( sf );
            string content = "";
            string contentstr = "";
            contentstr = outf.ReadLine();
            while ( contentstr != null )
            {
                // The prefix begins with a tab character, so lines indented any other way are left
                // unchanged.
                if ( contentstr.StartsWith( "	s.posWidth=" ) )
                {
                    content += "	s.posWidth=cltWidth\r\n";
                }
                else if ( contentstr.StartsWith( "	s.posHeight=" ) )
                {
                    content += "	s.posHeight=cltHeight\r\n";
                }
                else if ( contentstr.StartsWith( "var g_showAnimation" ) )
                {
                    // The declaration stays and the override follows it, so the value is true from
                    // that point on.
                    content += contentstr + "\r\n";
                    content += "g_showAnimation = true;\r\n";
                }
                else
                {
                    // ReadLine drops line endings, so every line is written back with CRLF
                    // whatever the file used.
                    content += contentstr + "\r\n";
                }
                contentstr = outf.ReadLine();
            }
            outf.Close();

            string additionalcontent = "";
            // With no video files, StopMedia and PlayMedia helpers go before the original script;
            // they drive a named page element through document.all and g_animManager.
            if(VideoFilesCount == 0)
            {
                additionalcontent += "var g_OnMouseOver = 0, g_HideWhenNotPlaying = 0;\r\nfunction StopMedia( szName )\r\n{\r\n" +
                        "  if ( !g_animUseRuntime ) {\r\n" +
                        "    rMovie = document.all.item( szName );\r\n    rDiv   = rMovie.parentElement;\r\n" +
                        "    rDiv.style.visibility = g_HideWhenNotPlaying ? \"hidden\" : \"visible\";\r\n" +
                        "    rMovie.style.visibility = \"hidden\";\r\n" +
                        "    if( g_animManager != null ) {\r\n      g_animManager.m_isPlaying = 0;\r\n" +
                        "      g_animManager.Peek();\r\n      g_curAnim = null;\r\n    }\r\n  }\r\n}\r\n" +
                        "function PlayMedia( szName )\r\n{\r\n  if ( !g_animUseRuntime ) {\r\n" +
                        "    rMovie = document.all.item( szName );\r\n    rMovie.style.visibility = \"visible\";\r\n" +
                        "    rMovie.Run();\r\n    if( g_animManager != null )\r\n" +
                        "    g_animManager.m_isPlaying = 1;\r\n  }\r\n}\r\n";
            }
            string scriptcontent = additionalcontent + content;
            WriteFile(sf, scriptcontent);
        }
        /// <summary>
        /// Replaces sf with scoring functions, then applies the same line rewrite as
        /// ProcessLiteVersionScripts to msf. With publish false, addScore and minusScore change the
        /// running score by one. With publish true they record 1 or 0 through setSlideScore under
        /// "qdata_" plus qscount and return the score unchanged, and LMS store and retrieve
        /// functions are added.
        /// </summary>
        void ProcessScripts(string sf, string msf, bool publish)
        {
            string scoretext = "\r\nfunction addScore(score,qscount) {\r\n";
            // Example: publish false emits "score = score + 1;", while publish true with qscount 3
            // at run time stores 1 under "qdata_3".
            scoretext += ((publish == true) ? "setSlideScore(\"qdata_\" + qscount, 1)" : "score = score + 1;") + "\r\n";
            scoretext += "    return score;\r\n}\r\nfunction minusScore(score,qscount) { \r\n";
            scoretext += ((publish == true) ? "setSlideScore(\"qdata_\" + qscount, 0)" : "score = score - 1;") + "\r\n";
            scoretext += "    return score;\r\n}\r\nfunction dispScore(score) {\r\n    alert(score);\r\n}\r\n";
            if(publish == true)
            {
                // The MCQ, FQ and MAQ pairs all use cmi.suspend_data, so whichever store ran last
                // sets what every retrieve returns; the score pair uses cmi.score.raw.
                scoretext += "function StoreMCQScoreToLMS(mcqscore) { \r\nstoreDataValue(\"cmi.suspend_data\", mcqscore.toString());\r\n}\r\n" +
                            "function RetrieveMCQScoreFromLMS() { \r\nvar value = retrieveDataValue(\"cmi.suspend_data\");\r\nreturn value;\r\n}\r\n";
                scoretext += "function StoreFQScoreToLMS(fqscore) { \r\nstoreDataValue(\"cmi.suspend_data\", fqscore);\r\n}\r\n" +
                            "function RetrieveFQScoreFromLMS() { \r\nvar value = retrieveDataValue(\"cmi.suspend_data\");\r\nreturn value;\r\n}\r\n";
                scoretext += "function StoreMAQScoreToLMS(maqscore) { \r\nstoreDataValue(\"cmi.suspend_data\", maqscore);\r\n}\r\n" +
                            "function RetrieveMAQScoreFromLMS() { \r\nvar value = retrieveDataValue(\"cmi.suspend_data\");\r\nreturn value;\r\n}\r\n";
                scoretext += "function StoreScoreToLMS(score) { \r\nstoreDataValue(\"cmi.score.raw\", score);\r\n}\r\n" +
                            "function RetrieveScoreFromLMS() { \r\nvar value = retrieveDataValue(\"cmi.score.raw\");\r\nreturn value;\r\n}\r\n";
            }
            // WriteFile creates the file anew, so sf ends up holding only the scoring functions.
            WriteFile( sf, scoretext );
            StreamReader outf = new StreamReader( msf );
            string content = "";
            string contentstr = "";
            contentstr = outf.ReadLine();
            while ( contentstr != null)
            {
                if (contentstr.StartsWith("	s.posWidth="))
                {
                    content += "	s.posWidth=cltWidth\r\n";
                }
                else if ( contentstr.StartsWith( "	s.posHeight=" ) )
                {
                    content += "	s.posHeight=cltHeight\r\n";
                }
                else if (contentstr.StartsWith("var g_showAnimation"))
                {
                    content += contentstr + "\r\n";
                    content += "g_showAnimation = true;\r\n";
                }
                else
                {
                    content += contentstr + "\r\n";
                }

                contentstr = outf.ReadLine();
            }
            outf.Close();

            string additionalcontent = "";
            if (VideoFilesCount == 0)
            {
                additionalcontent += "var g_OnMouseOver = 0, g_HideWhenNotPlaying = 0;\r\nfunction StopMedia( szName )\r\n{\r\n" +
                        "  if ( !g_animUseRuntime ) {\r\n" +
                        "    rMovie = document.all.item( szName );\r\n    rDiv   = rMovie.parentElement;\r\n" +
                        "    rDiv.style.visibility = g_HideWhenNotPlaying ? \"hidden\" : \"visible\";\r\n" +
                        "    rMovie.style.visibility = \"hidden\";\r\n" +
                        "    if( g_animManager != null ) {\r\n      g_animManager.m_isPlaying = 0;\r\n" +
                        "      g_animManager.Peek();\r\n      g_curAnim = null;\r\n    }\r\n  }\r\n}\r\n" +
                        "function PlayMedia( szName )\r\n{\r\n  if ( !g_animUseRuntime ) {\r\n" +
                        "    rMovie = document.all.item( szName );\r\n    rMovie.style.visibility = \"visible\";\r\n" +
                        "    rMovie.Run();\r\n    if( g_animManager != null )\r\n" +
                        "    g_animManager.m_isPlaying = 1;\r\n  }\r\n}\r\n";
            }
            string scriptcontent = additionalcontent + content;
            WriteFile(msf, scriptcontent);
        }
        /// <summary>
        /// Fills cssIDName and cssBullets from master03_stylesheet.css in processfolder, which must
        /// already be set. A line starting with "." is a selector, and only the line right after it
        /// is checked for "mso-special-format:bullet"; the character just after that marker is
        /// stored with the name. The second loop then opens and reads slide0001.html up to sldcnt
        /// in the same folder.
        /// </summary>
        public void CheckBulletsInCSS(int sldcnt)
        {
            cssIDName = new List<string>();
            cssBullets = new List<char>();
            string cssfile = processfolder + "\\" + "master03_stylesheet.css";
            StreamReader sr = new StreamReader(cssfile);
            string line = "";
            bool xflag = false;
            string bulletname = "mso-special-format:bullet";
            string cssname = "";
            while ((line = sr.ReadLine()) != null)
            {
                if(line.StartsWith("."))
                {
                    xflag = true;
                    // The name is everything after the dot on that line, so ".b1 {" yields "b1 {".
                    cssname = line.Substring(1);
                }
                else if(xflag)
                {
                    int bpos = line.IndexOf( bulletname );
                    if(bpos >= 0)
                    {
                        string bchar = line.Substring(bpos + bulletname.Length, 1);
                        // cssname still holds the name from the selector line before.
                        cssIDName.Add(cssname);
                        cssBullets.Add(bchar[0]);
                    }
                    // Cleared after one line, so a bullet marker further down a rule is not picked
                    // up.
                    xflag = false;
                }
            }
            sr.Close();

            for (int i = 0; i < sldcnt; i++)
            {
                // Adding 10000 and dropping the first digit pads to four digits: i 0 gives
                // "10001", then "0001", so slide0001.html; this holds up to slide 9999.
                string filename = processfolder + "\\slide" + (10000 + (i + 1)).ToString().Substring(1) + ".html";
                FileStream rfs = new FileStream(filename, FileMode.Open);
                long flength = rfs.Length;
                byte[] contentbytes = new byte[flength];
                string content = "";
                rfs.Read(contentbytes, 0, (int)flength);
                foreach (byte bit in contentbytes)
                {
                    content += (char)bit;
                }
                rfs.Close();
            }
        }

        /// <summary>
        /// Applies the SCORM edits to every slide linked from outline.html in folder, stopping
        /// after scnt slides, then rewrites Script.js. Slides are counted by mvfilecnt in link
        /// order. flmovies[mvfilecnt] goes to AddLiteVersionSCORM and mvf[mvfilecnt] selects the
        /// slide's media, so flmovies needs an entry, possibly null, for every slide processed.
        /// </summary>
        public void SetLiteVersionSCORM(string folder, string[][] flmovies, bool linkVideo, int videofilescnt, List<string> mvf, int scnt)
        {
            mvfiles = mvf;
            processfolder = folder;
            VideoFilesCount = videofilescnt;
            string htmlFile = folder + "\\" + "outline.html";
            string htmlcontent = ReadFile(htmlFile);

            bool fl = true;
            int otlhpos = 0;
            int currSlideCount = scnt;
            int cscnt = 0;
            int mvfilecnt = 0;

            do
            {
                int hpos = htmlcontent.IndexOf("<a");
                if (hpos < 0)
                {
                    break;
                }
                int spos = htmlcontent.Substring(hpos).IndexOf("href=\"");
                if (spos < 0 || spos > htmlcontent.Substring(hpos).IndexOf(">"))
                {
                    otlhpos += hpos + 2;
                    htmlcontent = htmlcontent.Substring(hpos + 2);
                    continue;
                }
                int epos = htmlcontent.Substring(hpos).Substring(spos + 6).IndexOf("\"");
                if (epos < 0)
                {
                    otlhpos += hpos + 2;
                    htmlcontent = htmlcontent.Substring(hpos + 2);
                    continue;
                }
                string lstr = htmlcontent.Substring(hpos).Substring(spos + 6).Substring(0, epos);
                int lstart = lstr.IndexOf("GoToSld(");
                if (lstart >= 0)
                {
                    int lend = lstr.Substring(lstart + 9).IndexOf(")");
                    if (lend >= 0)
                    {
                        string redirectfile = folder + "\\" + lstr.Substring(lstart + 9, lend - 1);
                        AddLiteVersionSCORM(redirectfile, false, flmovies[mvfilecnt]);
                        // Media is handled only when video files were reported and mvfiles has a
                        // non-empty entry for this slide; linked video skips RestructVideos but
                        // still runs ProcessVideoShapes.
                        if (videofilescnt > 0 && mvfiles.Count > mvfilecnt)
                        {
                            if (!string.IsNullOrEmpty(mvfiles[mvfilecnt]))
                            {
                                if (linkVideo == false)
                                {
                                    RestructVideos(redirectfile, mvfiles[mvfilecnt], false);
                                }
                                ProcessVideoShapes(redirectfile, mvfiles[mvfilecnt], false);
                            }
                        }
                        mvfilecnt++;
                        // Stops once scnt slides are done, before any report for the last one;
                        // with scnt zero or less it stops after the first slide, so the division
                        // below never sees zero.
                        if(currSlideCount <= mvfilecnt)
                        {
                            break;
                        }
                        cscnt++;
                        // Integer arithmetic: with qpchkvalue 10 and scnt 4, slides 1 to 3 report
                        // 21, 32 and 43, and the stop above means 55 is never reported.
                        int pvalue = qpchkvalue + 45 * cscnt / currSlideCount;
                        Onprocesscheck( pvalue );
                    }
                }

                int cpos = htmlcontent.Substring(hpos).IndexOf("</a>");
                htmlcontent = htmlcontent.Substring(hpos + cpos);
                otlhpos += hpos + cpos;
            } while (fl);

            // Both break paths lead here, so Script.js is rewritten even when the scan stops
            // early.
            string oscriptfile = folder + "\\" + "Script.js";
            ProcessLiteVersionScripts(oscriptfile, true);
        }

        /// <summary>
        /// Leaves the page untouched for audio files (.wav, .mp3 or .wma in any case). For other
        /// media it looks for div blocks whose first img tag mentions the file's base name and
        /// which are followed by a "&gt;&lt;![endif]&gt;" marker. In such a block, an existing
        /// object's FileName param is set to the base name; with no object, a new S1Movie object
        /// with PlayMedia and StopMedia scripts is put after the marker. Each match rebuilds
        /// removedocontent from originalcontent, so only the last matching block's edit reaches the
        /// file.
        /// </summary>
        void RestructVideos(string sf, string vfile, bool preview)
        {
            int sval = vfile.LastIndexOf("\\");
            string vname = "";
            if (sval >= 0)
            {
                vname = vfile.Substring(sval + 1);
            }
            else
            {
                vname = vfile;
            }
            if (vname.ToLower().EndsWith(".wav") || vname.ToLower().EndsWith(".mp3") || vname.ToLower().EndsWith(".wma"))
            {
                return;
            }
            string originalcontent = ReadFile(sf);
            string removedocontent = originalcontent;
            int divstart = -1;
            string tcontent = originalcontent;
            bool fl = true;
            int copos = 0;
            // copos keeps tcontent offsets relative to the full text, so splices made against
            // originalcontent land at the right place.
            do
            {
                divstart = tcontent.IndexOf("<div");
                if (divstart < 0)
                {
                    break;
                }
                if (divstart >= 0)
                {
                    // divcontent runs from this div to the end of the page and divfullcontent
                    // stops at its first "</div>"; the img and object searches use the bounded
                    // part, but the marker search does not.
                    string divcontent = tcontent.Substring(divstart);
                    int divend = divcontent.IndexOf("</div>");
                    if (divend >= 0)
                    {
                        string divfullcontent = divcontent.Substring(0, divend);
                        int imgstart = divfullcontent.IndexOf("<img");
                        if (imgstart >= 0)
                        {
                            string imgtemp = divfullcontent.Substring(imgstart);
                            int imgend = imgtemp.IndexOf(">");
                            if (imgend >= 0)
                            {

                                string imgcontent = imgtemp.Substring(0, imgend);
                                int dcval = vfile.LastIndexOf("\\");
                                string cname = "";
                                if (dcval >= 0)
                                {
                                    cname = vfile.Substring(dcval + 1);
                                }
                                else
                                {
                                    cname = vfile;
                                }

                                int vfileexist = imgcontent.IndexOf(cname);
                                if (vfileexist >= 0)
                                {
                                    int ifstart = divcontent.IndexOf("><![endif]>");
                                    if (ifstart >= 0)
                                    {
                                        int objstart = divcontent.Substring(0, divend).IndexOf("<object");
                                        if (objstart >= 0)
                                        {
                                            int fstart = divcontent.Substring(0, divend).IndexOf("<param name=FileName value=");
                                            if (fstart >= 0)
                                            {
                                                int fend = divcontent.Substring(fstart, divend - fstart).IndexOf(">");
                                                if (fend >= 0)
                                                {
                                                    divcontent = divcontent.Substring(0, fstart) + "<param name=FileName value="
                                                        + cname + ">" + divcontent.Substring(fstart + fend);
                                                    // Because divcontent runs to the end of the page,
                                                    // joining the text before the div with the edited
                                                    // divcontent rebuilds the whole page; 11 is the
                                                    // length of "><![endif]>".
                                                    removedocontent = originalcontent.Substring(0, copos + divstart) + divcontent.Substring(0, ifstart + 11);
                                                    removedocontent += divcontent.Substring(ifstart + 11);

                                                }
                                            }
                                        }
                                        //replaceby media player object
                                        if (objstart < 0)
                                        {
                                            // Replacing the leading "<div " (five characters) with
                                            // "<div id=S1 " gives the block the id that the
                                            // inserted onclick script binds to; the new object
                                            // goes right after the marker.
                                            removedocontent = originalcontent.Substring(0, copos + divstart) + "<div id=S1 " + divcontent.Substring(5, ifstart + 11 - 5);
                                            string vcontent = "<![if !ppt]><object\r\n id=S1Movie classid=\"CLSID:05589FA1-C356-11CE-BF01-00AA0055595A\"\r\n" +
                                                " style='visibility:visible;position:absolute;top:0%;left:0%;width:100.0%;\r\n height:100.0%'>\r\n <param name=AutoStart value=0>\r\n <param name=AutoRewind value=0>\r\n" +
                                                " <param name=PlayCount value=1>\r\n <param name=FileName value=" + cname + ">\r\n </object>" +
                                                "<script for=S1 event=onclick language=javascript><!--\r\n if (!g_animUseRuntime) { \r\n\tPlayMedia('S1Movie');\r\n\tself.focus();\r\n\t" +
                                                "window.event.cancelBubble = true;\r\n }\r\n//--></script><script for=S1Movie event=\"StateChange( oldState, newState )\"\r\n" +
                                                " language=javascript><!--\r\n if( newState == 0 ) \r\n\tStopMedia('S1Movie');\r\n//--></script><![endif]>\r\n";
                                            removedocontent += vcontent;
                                            removedocontent += divcontent.Substring(ifstart + 11);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Moving past the four characters of "<div" lets the next search find the
                // following div.
                tcontent = tcontent.Substring(divstart + 4);
                copos += divstart + 4;
            } while (fl);

            WriteFile( sf, removedocontent );
        }

        /// <summary>
        /// Loads a slide, runs SendToBack_Shapes with a search for the v:shape whose id is the
        /// media path as passed, and writes the result back.
        /// </summary>
        void ProcessVideoShapes( string sf, string vfile, bool preview )
        {
            string pagecontent = ReadFile(sf);
            pagecontent = SendToBack_Shapes(pagecontent, "<v:shape id=\"" + vfile + "\"", vfile);
            WriteFile(sf, pagecontent);
        }

        /// <summary>
        /// First changes the first "visibility:visible" after searchContent to hidden. For audio,
        /// it then removes the div around the first mention of vfile and adds an audio element
        /// before &lt;/body&gt;. For other media, it cuts out the div holding the first S1Movie
        /// object and adds an embed for vfile before &lt;/body&gt;. Any step whose markers are
        /// missing leaves the text as it was.
        /// </summary>
        string SendToBack_Shapes( string content, string searchContent, string vfile )
        {
            string fnstr = content;
            if ( string.IsNullOrEmpty( searchContent ) == true )
            {
                return fnstr;
            }
            int start_spos = 0;
            start_spos = content.IndexOf( searchContent );

            if ( start_spos >= 0 )
            {
                int vspos = content.Substring( start_spos ).IndexOf( "visibility:visible" );
                if ( vspos >= 0 )
                {
                    // 18 is the length of "visibility:visible"; vspos is counted from the shape's
                    // start.
                    fnstr = content.Substring( 0, start_spos + vspos ) + "visibility:hidden" + content.Substring( start_spos ).Substring( vspos + 18 );
                }
            }
            content = fnstr;
            // With no dot, fsval is -1 and the whole path is compared as the extension.
            int fsval = vfile.LastIndexOf(".");
            // The extension compare ignores case, as RestructVideos does, so "MP3" is audio too.
            if (vfile.Substring(fsval + 1).ToLower() == "mp3" || vfile.Substring(fsval + 1).ToLower() == "wav" || vfile.Substring(fsval + 1).ToLower() == "wma")
            {

                int dstart = 0;
                dstart = content.IndexOf("<div");
                if (dstart >= 0)
                {
                    int fstart = 0;
                    fstart = content.Substring(dstart).IndexOf(vfile);
                    if (fstart >= 0)
                    {
                        // Moves back to the nearest div opening before the mention, so the cut
                        // starts at the div holding the file rather than the page's first div.
                        dstart = content.Substring(0, dstart + fstart).LastIndexOf("<div");
                        fstart = content.Substring(dstart).IndexOf(vfile);
                        int tdendpos = content.Substring(dstart + fstart).IndexOf("</div>");
                        // 6 is the length of "</div>", so the cut ends just after the first
                        // closing div tag that follows the mention.
                        fnstr = content.Substring(0, dstart) + content.Substring(dstart + fstart + tdendpos + 6);
                        int bendt = fnstr.IndexOf("</body>");
                        if (bendt >= 0)
                        {
                            // The bgsound element sits inside audio as fallback content, which
                            // browsers that support audio ignore.
                            fnstr = fnstr.Substring(0, bendt) + "<audio autoplay='autoplay'><source src='" + vfile + "'><bgsound src='" + vfile +
                                "' loop='1'></audio>" + fnstr.Substring(bendt);
                        }
                    }
                }
                return fnstr;
            }
            //media player
            int dps = 0;
            dps = content.IndexOf("<div");
            if (dps >= 0)
            {
                int dps1 = 0;
                dps1 = content.Substring(dps).IndexOf("<object");
                if (dps1 >= 0)
                {
                    int dps2 = 0;
                    dps2 = content.Substring(dps + dps1).IndexOf("id=S1Movie");
                    if (dps2 >= 0)
                    {
                        // As in the audio branch, the start moves back to the nearest div before
                        // the object, and both offsets are recomputed from there.
                        dps = content.Substring(0, dps + dps1).LastIndexOf("<div");
                        dps1 = content.Substring(dps).IndexOf("<object");
                        dps2 = content.Substring(dps + dps1).IndexOf("id=S1Movie");
                        int dendpos = content.Substring(dps + dps1 + dps2).IndexOf("</div>");
                        int vspos = content.Substring(dps + dps1 + dps2).IndexOf("visibility:hidden");
                        if (vspos >= 0)
                        {
                            fnstr = content.Substring(0, dps + dps1 + dps2 + vspos) + "visibility:visible" + content.Substring(dps1 + dps2).Substring(vspos + 17);
                        }

                        string ParamDspS = "<param name=ShowDisplay";
                        string ParamCntS = "<param name=ShowControls";
                        string ParamStyleS = "<param name=BorderStyle;";
                        string subcontent = fnstr.Substring(dps1);
                        int vdpos = fnstr.Substring(dps + dps1).IndexOf(ParamDspS);
                        if (vdpos >= 0)
                        {
                            int vd1pos = fnstr.Substring(dps + dps1 + vdpos).IndexOf(">");
                            if (vd1pos >= 0)
                            {
                                fnstr = fnstr.Substring(0, dps + dps1 + vdpos) + fnstr.Substring(dps1 + vdpos + vd1pos + 1);
                            }
                        }
                        int vdpos1 = fnstr.Substring(dps + dps1).IndexOf(ParamCntS);
                        if (vdpos1 >= 0)
                        {
                            int vd1pos1 = fnstr.Substring(dps + dps1 + vdpos1).IndexOf(">");
                            if (vd1pos1 >= 0)
                            {
                                fnstr = fnstr.Substring(0, dps + dps1 + vdpos1) + fnstr.Substring(dps1 + vdpos1 + vd1pos1 + 1);
                            }
                        }
                        int vdpos2 = fnstr.Substring(dps + dps1).IndexOf(ParamStyleS);
                        if (vdpos2 >= 0)
                        {
                            int vd1pos2 = fnstr.Substring(dps + dps1 + vdpos2).IndexOf(">");
                            if (vd1pos2 >= 0)
                            {
                                fnstr = fnstr.Substring(0, dps + dps1 + vdpos2) + fnstr.Substring(dps1 + vdpos2 + vd1pos2 + 1);
                            }
                        }
                        // The result is rebuilt from content: the span from that div to just past
                        // the "</div>" after the S1Movie id is cut out.
                        fnstr = content.Substring(0, dps) + content.Substring(dps + dps1 + dps2 + dendpos + 9);
                        int sendt = fnstr.IndexOf("</body>");
                        if (sendt >= 0)
                        {
                            // The embed is centred over half of the page, using vfile as passed.
                            fnstr = fnstr.Substring(0, sendt) + "<embed height='500' width='500' src='" + vfile +
                                "' style='position:absolute;top:25%;left:25%;width:50%;height:50%;'></embed>" + fnstr.Substring(sendt);
                        }

                    }
                }
            }
            return fnstr;
        }

        /// <summary>
        /// Edits one slide in steps, each building on the previous step's text and searching again,
        /// because insertions shift positions. It adds Initialize(); to onload and Terminate(); to
        /// onunload, and sets the body background to White. It copies each flmovies file into
        /// processfolder and gives its object a movie param. Finally it puts image buttons after
        /// the NavImg1 to NavImg4 objects, removes those objects, and adds two script includes to
        /// the head.
        /// </summary>
        void AddLiteVersionSCORM(string sf, bool Eval, string[] flmovies)
        {
            string pagecontent = ReadFile(sf);
            string editedcontent = pagecontent;
            string bodyinitial = "", bodyterminate = "";
            bodyinitial = "Initialize();";
            bodyterminate = "Terminate();";
            int bodystart = 0;
            bodystart = pagecontent.IndexOf("<body");
            if (bodystart >= 0)
            {
                int onloadpos = pagecontent.Substring(bodystart).IndexOf("onload=\"");
                if (onloadpos >= 0)
                {
                    // 8 is the length of onload=", so Initialize(); goes at the front of an
                    // existing handler; the search runs from "<body" to the end of the page.
                    // Without one, a new attribute follows the five characters of "<body".
                    editedcontent = pagecontent.Substring(0, bodystart + onloadpos + 8) + bodyinitial + pagecontent.Substring(bodystart + onloadpos + 8);
                }
                else
                {
                    editedcontent = pagecontent.Substring(0, bodystart + 5) + " onload=\"" + bodyinitial + "\"" + pagecontent.Substring(bodystart + 5);
                }
            }

            pagecontent = editedcontent;
            bodystart = pagecontent.IndexOf("<body");
            if (bodystart >= 0)
            {
                int onloadpos = pagecontent.Substring(bodystart).IndexOf("onunload=\"");
                if (onloadpos >= 0)
                {
                    editedcontent = pagecontent.Substring(0, bodystart + onloadpos + 10) + bodyterminate + pagecontent.Substring(bodystart + onloadpos + 10);
                }
                else
                {
                    editedcontent = pagecontent.Substring(0, bodystart + 5) + " onunload=\"" + bodyterminate + "\" " + pagecontent.Substring(bodystart + 5);
                }
            }

            pagecontent = editedcontent;
            bodystart = pagecontent.IndexOf( "<body" );
            if ( bodystart >= 0 )
            {
                int bcpos = pagecontent.Substring( bodystart ).IndexOf( "background-color:" );
                if ( bcpos >= 0 )
                {
                    int endpos = pagecontent.Substring( bodystart ).Substring( bcpos ).IndexOf( "\'" );
                    if ( endpos >= 0 )
                    {
                        // 17 is the length of "background-color:" and endpos runs from the
                        // property to the next single quote, so "background-color:black'" becomes
                        // "background-color:White'".
                        editedcontent = pagecontent.Substring( 0, bodystart + bcpos + 17 ) + "White" + pagecontent.Substring( bodystart + bcpos + endpos );
                    }
                }
            }
            pagecontent = editedcontent;
            // Each flmovies entry must hold an object id, a colon and a source path, split at the
            // first colon. Example: "Obj1:C:\dir\clip1" gives id Obj1, source C:\dir\clip1 and a
            // copy at processfolder\clip1. Ids are searched from the first object onward.
            bodystart = pagecontent.IndexOf("<object");
            if (bodystart >= 0 && flmovies != null)
            {
                for (int s1 = 0; s1 < flmovies.Length; s1++)
                {
                    int rpos = flmovies[s1].IndexOf(":");
                    string mid = flmovies[s1].Substring(0, rpos);
                    int odpos = pagecontent.Substring(bodystart).IndexOf("id=" + mid);
                    if (odpos >= 0)
                    {
                        int cdpos = pagecontent.Substring(bodystart).Substring(odpos + 3 + mid.Length).IndexOf("</object>");
                        if (cdpos >= 0)
                        {
                            string sourceFilePath = flmovies[s1].Substring(rpos + 1);

                            int lspos = flmovies[s1].LastIndexOf("\\");
                            string destFilePath = processfolder + "\\" + flmovies[s1].Substring(lspos + 1);
                            string fileName = flmovies[s1].Substring(lspos + 1);
                            // File.Copy without the overwrite flag fails when the target exists,
                            // so an earlier copy is deleted first.
                            if (File.Exists(destFilePath))
                            {
                                File.Delete(destFilePath);
                            }
                            File.Copy(sourceFilePath, destFilePath);
                            // The param is inserted just before "</object>". The next movie
                            // builds on this text, so every copied movie keeps its param.
                            editedcontent = pagecontent.Substring(0, bodystart + odpos + 3 + mid.Length + cdpos) +
                                "<param name=\"movie\" value=\"" + fileName + "\" />\r\n" + pagecontent.Substring(bodystart + odpos + 3 + mid.Length + cdpos);
                            pagecontent = editedcontent;
                        }
                    }
                }
            }
            pagecontent = editedcontent;
            string workcontent = pagecontent;

            // Finds the objects with ids NavImg1 to NavImg4 in that order and records, for each,
            // the position just after its "</object>" in pagecontent and the image tag to insert
            // there. The scan only moves forward, so an object appearing before its predecessor is
            // never found.
            bool fl = true;
            int miter = 0;
            string[] rpinsertstr = new string[4];
            int[] rpinsertpos = new int[4];
            string[] imgfiles = new string[4] {"prev.png", "Next.png", "first.png", "last.png"};
            int chkcopos = 0;
            do
            {
                int opos = workcontent.IndexOf("<object");
                if (opos < 0)
                {
                    break;
                }
                int epos = workcontent.Substring(opos).IndexOf("</object>");
                if (epos < 0)
                {
                    chkcopos += opos + 8;
                    workcontent = workcontent.Substring(opos + 8);
                    continue;
                }
                int epos1 = workcontent.Substring(opos, epos).IndexOf("id=NavImg" + (miter + 1).ToString());
                if (epos1 < 0)
                {
                    chkcopos += opos + 8;
                    workcontent = workcontent.Substring(opos + 8);
                    continue;
                }
                string finimgstr = "";
                if (miter == 0)
                {
                    finimgstr = "PreviousSCO();";
                }
                else if (miter == 1)
                {
                    finimgstr = "ContinueSCO();";
                }

                string imgpos = "";
                // Only the first two buttons get click handlers, calling PreviousSCO and
                // ContinueSCO; first.png and last.png get none.
                if(miter <= 1)
                {
                    imgpos = "<img src=\"" + imgfiles[miter] + "\" height=\"20\" width=\"20\" onclick=\"" + finimgstr + ";\" />";
                }
                else
                {
                    imgpos = "<img src=\"" + imgfiles[miter] + "\" height=\"20\" width=\"20\" />";
                }
                
                // chkcopos turns offsets in workcontent into offsets in pagecontent; 9 is the
                // length of "</object>".
                int cpos1 = chkcopos + opos + epos + 9;
                rpinsertpos[miter] = cpos1;
                rpinsertstr[miter] = imgpos;
                miter++;
                if (miter == 4)
                {
                    break;
                }
                workcontent = workcontent.Substring(opos + 8);
                chkcopos += opos + 8;
            } while (fl);

            workcontent = pagecontent;
            int lengths = 0;
            // Positions rise in order, so each is shifted by the text already inserted: with
            // positions 100 and 300 and a 60-character first tag, the second tag goes in at 360.
            for (int s1 = 0; s1 < miter; s1++)
            {
                workcontent = workcontent.Substring(0, rpinsertpos[s1] + lengths) + rpinsertstr[s1] + workcontent.Substring(rpinsertpos[s1] + lengths);
                lengths += rpinsertstr[s1].Length;
            }
            pagecontent = workcontent;

            // The images already sit after the objects, so removing the objects leaves each image
            // where its object ended.
            pagecontent = RemoveObjects(pagecontent, 4, "NavImg");

            string scripts = "<script src=\"../scripts/APIWrapper.js\"></script>\r\n<script src=\"../scripts/courseFunctions.js\"></script>\r\n";
            string scriptedcontent = AddScripts(pagecontent, scripts);
            WriteFile(sf, scriptedcontent);
        }

        /// <summary>
        /// Removes object elements whose text contains id= plus removeobject and a number, taking
        /// opt + 1, opt + 2 and so on in order. It stops after number cnt, or when the next one is
        /// not found. After each removal the scan restarts from the start of the edited text; copos
        /// keeps skipped offsets aligned with finalcont. Example: cnt 4, opt 0 and "NavImg" remove
        /// NavImg1 to NavImg4.
        /// </summary>
        string RemoveObjects( string content, int cnt,string removeobject, int opt = 0 )
        {
            bool fl = true;
            int copos = 0;
            string finalcont = content;
            int miter = opt;
            do
            {
                int opos = content.IndexOf("<object" );
                if (opos < 0)
                {
                    break;
                }
                int epos = content.Substring(opos).IndexOf("</object>");
                if (epos < 0)
                {
                    copos += opos + 8;
                    content = content.Substring(opos + 8);
                    continue;
                }
                int epos1 = content.Substring(opos, epos).IndexOf("id=" + removeobject + (miter + 1).ToString());
                if (epos1 < 0)
                {
                    copos += opos + 8;
                    content = content.Substring(opos + 8);
                    continue;
                }

                finalcont = finalcont.Substring(0, copos + opos) + finalcont.Substring(copos + opos + epos + 9);
                miter++;
                if (miter == cnt)
                {
                    break;
                }
                content = finalcont;
                copos = 0;
            } while (fl);

            content = finalcont;
            return content;
        }

        /// <summary>
        /// Inserts scriptcontent right after the "&gt;" closing the first "&lt;head" tag; a page
        /// without one comes back unchanged.
        /// </summary>
        string AddScripts(string rcontent, string scriptcontent)
        {
            string content = rcontent;
            int headpos = content.IndexOf("<head");
            if (headpos >= 0)
            {
                int endpos = content.Substring(headpos).IndexOf(">");
                if (endpos >= 0)
                {
                    content = content.Substring(0, headpos + endpos + 1) + scriptcontent + content.Substring(headpos + endpos + 1);

                }
            }
            return content;
        }
        /// <summary>
        /// Maps each byte to the char with the same code, 0 to 255, so multi-byte UTF-8 text
        /// becomes several chars. WriteFile casts each char back to a byte, so pages round-trip
        /// byte for byte while every inserted string uses codes up to 255.
        /// </summary>
        string ReadFile( string sf )
        {
            FileStream ffs = new FileStream( sf, FileMode.Open );
            long length = ffs.Length;
            byte[] content_bytes = new byte[length];
            ffs.Read( content_bytes, 0, (int)length );
            ffs.Close();
            string rcontent = "";
            foreach ( byte b in content_bytes )
            {
                rcontent += (char)b;
            }
            return rcontent;
        }

        /// <summary>
        /// Creates or truncates sf and writes the low eight bits of each char, so a char above 255
        /// loses its upper bits.
        /// </summary>
        void WriteFile( string sf, string content )
        {
            FileStream ffs = new FileStream( sf, FileMode.Create );
            int length = content.Length;
            byte[] addtobytes = new byte[length];
            int count = 0;
            foreach ( char b in content )
            {
                addtobytes[count] = (byte)b;
                count++;
            }
            ffs.Write( addtobytes, 0, length );
            ffs.Close();
        }
	}
}
