using System;
using System.IO;

public class Settings
{
	public const String SZ_MEGAINFO = "&#169; 1986 – 2022 Northwind Software. All Rights Reserved.";
	public const String MACRO_TREE_LOADER = "BA57BB334B060062";
	public const String MACRO_ARRAY_LOADER = "D1D5D2CF4B440088";
	public const String MACRO_WEBEDITORJSON = "02AC0E724E8F5CCE";
	public const String AUTHENTIFICATION_MACRO_ID = "7426764A4DC10C5E";
	public const String MAPPING_MACRO_ID = "7CF97DDE4E0D22F8";
	public const String ROLE_MACRO_ID = "7FF183FF4F211A5F";
    public const String PASSWORD_MACRO_ID = "0A26344F4FCEF856";
    public const String PPOLICY_MACRO_ID = "40CA415252B83912";

    public const Int32 I_MIN_IE_VERSION = 11;
	public const Int32 I_MIN_CHROME_VERSION = 23;
	public const Int32 I_MIN_FF_VERSION = 24;
	
	public const String NO_WORKAREA = "NO_WORKAREA";
	
	// For the initial construction of the application, we decided to consider the web
	// site is "library" the one with OID "000000000000", and the repository "B"
	public const String IDCONV_MYASSIGNATIONS = "000000000000";

	public const String PATH_DOJO = "script/dojo";
	public String PATH_EXTJS = "";
	public String PATH_PLUGINS = "script/plugins";
	
	public String genContext = "";
	public String declaredAuthority = "";

	/// <summary>
	/// Reads genctx.xml from sPath. A directory separator is added to sPath if missing. An empty sPath would
	/// throw at the index check.
	/// </summary>
	public Settings(string sPath)
	{
		// define genctx path
		if(sPath.LastIndexOf(Path.DirectorySeparatorChar) < sPath.Length - 1)
			sPath += Path.DirectorySeparatorChar;
		
		sPath += "genctx.xml";
		
		// populate genctx
		if (File.Exists(sPath)) 
		{
			try{
			    
			    using (StreamReader sr = new StreamReader(sPath))
			    {
			        string line = sr.ReadLine();
			        string previous = "";

			        // Line-based parsing: a URL is taken from the line after an opening <extjs> or
			        // <plugins> tag. The <url> element must fit on a single line, or Substring
			        // throws and the rest of the file is dropped.
			        while (line != null)
			        {
			            if (previous.Contains("<extjs>"))
			            {
			                int idx = line.IndexOf("<url>") + "<url>".Length;
			                PATH_EXTJS = line.Substring(idx, line.IndexOf("</url>") - idx);
			            }

			            if (previous.Contains("<plugins>"))
			            {
			                int idx = line.IndexOf("<url>") + "<url>".Length;
			                PATH_PLUGINS = line.Substring(idx, (line.IndexOf("</url>") - idx));
			            }
			            // Each line is appended without its line break, so genContext is the whole
			            // file joined into one line.
			            genContext += line;
			            previous = line;
			            line = sr.ReadLine();
			        }
			    }
			}
			catch (Exception e)
			{
			    // On any read failure, whatever was read so far is kept, and the error is only
			    // written to the console.
			    Console.Write(e.Message);    
			}
		}// if file
	}// Settings
}
