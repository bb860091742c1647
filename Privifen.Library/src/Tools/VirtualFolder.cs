namespace Privifen.Library.Tools
{
  using System;
  using System.Collections.Specialized;
  using System.DirectoryServices;
  using System.IO;
  using System.Text;

  using Microsoft.Win32;

  /// <summary>
  /// Class for handling virtual folders - assumes localhost.
  /// </summary>
  public sealed class VirtualFolder
  {
    #region Fields

    /// <summary>
    /// Every IIS path in this class is this root plus "/" plus a folder name, so names are always
    /// relative to this one site root on the local machine.
    /// </summary>
    const string iisRootPath = @"IIS://localhost/W3SVC/1/Root";
    const string virtualDirectorySchema = "IIsWebVirtualDir";
    const string webApplicationSchema = "IIsWebDirectory";

    #endregion

    #region Private Constructors

    private VirtualFolder()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Checks for the existence of a named virtual folder.
    /// </summary>
    /// <param name="virtualFolderName">Name of a virtual folder.</param>
    /// <returns></returns>
    public static bool Exists(string virtualFolderName)
    {
      // Constructing a DirectoryEntry does not contact IIS; it binds on first property read, which
      // is why reading Name below is the real existence test.
      string path = iisRootPath + "/" + virtualFolderName;
      using (DirectoryEntry de = new DirectoryEntry(path))
      {
        try
        {
          // this line throws if folder doesn't exist
          string name = de.Name;
          return true;
        }
        catch
        {
          // Any failure here, such as access denied or IIS not running, reports the folder as
          // absent.
          return false;
        }
      }
    }

    /// <summary>
    /// Given a file path, returns true if the file is in a virtual folder in IIS.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static bool GetIsFileInVirtualFolder(string filePath)
    {
      string virtualFolder;
      return GetIsFileInVirtualFolder(filePath, out virtualFolder);
    }

    /// <summary>
    /// Given a file path, returns true if the file is on IIS and sets virtualFolder to
    /// the name of the virtual folder containing the file.
    /// </summary>
    /// <param name="virtualFolder">The name of the virtual folder, if found.</param>
    /// <returns></returns>
    public static bool GetIsFileInVirtualFolder(string filePath, out string virtualFolder)
    {
      // A missing file throws here rather than returning false.
      if (!File.Exists(filePath))
      {
        throw new FileNotFoundException("File not found.", filePath);
      }

      // Folders are tried in the order IIS lists them and the first whose physical folder holds
      // filePath, compared without case as Windows paths are, wins. A folder whose physical path
      // can't be read holds nothing.
      StringCollection folders = VirtualFolder.GetAllVirtualFolders();

      foreach (string folder in folders)
      {
        string phyPath = GetPhysicalPath(folder);
        if (phyPath.Length > 0 && filePath.StartsWith(phyPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
        {
          virtualFolder = folder;
          return true;
        }
      }
      virtualFolder = null;
      return false;
    }

    /// <summary>
    /// Create a new virtual folder in IIS.
    /// </summary>
    /// <param name="virtualFolderName"></param>
    /// <param name="physicalFolderPath"></param>
    public static void Create(string virtualFolderName, string physicalFolderPath)
    {
      // create a physical folder, if one does not already exist
      if (!Directory.Exists(physicalFolderPath))
      {
        // CreateDirectory also creates any missing parent folders.
        Directory.CreateDirectory(physicalFolderPath);
      }

      DirectoryEntry root = null;
      DirectoryEntry newFolder = null;

      try
      {
        root = new DirectoryEntry(iisRootPath);
        // Binds to the root now, so a bad root path fails before any child is added.
        root.RefreshCache();

        newFolder = root.Children.Add(virtualFolderName, virtualDirectorySchema);
        // One trailing slash is stripped, e.g. "C:\Sites\App\" is stored as "C:\Sites\App".
        newFolder.Properties["Path"][0] = RemoveSlash(physicalFolderPath);
        // Allows scripts to run in the new folder.
        newFolder.Properties["AccessScript"][0] = true;

        newFolder.CommitChanges();
        root.CommitChanges();
      }
      finally
      {
        // Closing in finally releases the ADSI handles even when Add or a commit throws.
        if (root != null)
        {
          root.Close();
        }

        if (newFolder != null)
        {
          newFolder.Close();
        }
      }
    }

    /// <summary>
    /// Retrieves the names of all IIS virtual folders
    /// </summary>
    /// <returns></returns>
    public static StringCollection GetAllVirtualFolders()
    {
      // Only direct children of the root are listed; nested virtual folders are not returned.
      return VirtualFolder.GetFoldersMatchingSchemaClass(virtualDirectorySchema);
    }

    /// <summary>
    /// Retrieves the names of all applications from IIS
    /// </summary>
    /// <returns></returns>
    public static StringCollection GetWebApplications()
    {
      return VirtualFolder.GetFoldersMatchingSchemaClass(webApplicationSchema);
    }

    /// <summary>
    /// Retrieves the physical file path for the passed virtual folder.
    /// Returns an empty string if the physical path cannot be found.
    /// </summary>
    /// <param name="virtualFolderName"></param>
    /// <returns></returns>
    public static string GetPhysicalPath(string virtualFolderName)
    {
      DirectoryEntry entry = null;

      try
      {
        // Binding happens inside the try here, so a missing folder ends up as "" rather than an
        // exception.
        string path = iisRootPath + "/" + virtualFolderName;
        entry = new DirectoryEntry(path);

        PropertyCollection pc = entry.Properties;

        // no path property
        if (!pc.Contains("Path"))
        {
          return "";
        }

        PropertyValueCollection pvc = pc["Path"];

        // path property not set
        if (pvc.Count != 1)
        {
          return "";
        }

        // got one path
        object o = pvc[0];
        // A non-string Path value is treated the same as no path.
        if (!(o is string))
        {
          return "";
        }

        return (string) o;
      }
      catch
      {
        // any error getting path means that we should return empty path
        return "";
      }
      finally
      {
        if (entry != null)
        {
          entry.Close();
        }
      }
    }

    /// <summary>
    /// Adds a script mapping for the application or folder, using the ASP.Net ISAPI DLL.
    /// </summary>
    /// <param name="virtualFolderName"></param>
    /// <param name="extension"></param>
    /// <param name="verbs"></param>
    public static void AddApplicationMapping(string virtualFolderName, string extension, string verbs)
    {
      // Any version other than 2 goes through the registry lookup, falling back to the 1.1 path.
      VirtualFolder.AddApplicationMapping(virtualFolderName, extension, verbs, 1);
    }

    /// <summary>
    /// Adds a script mapping for the application or folder, using the proper ASP.Net ISAPI DLL for
    /// the passed framework version (only supported on 1.1 and 2.0)
    /// </summary>
    public static void AddApplicationMapping(string virtualFolderName, string extension, string verbs, int frameworkVersion)
    {
      string path = iisRootPath + "/" + virtualFolderName;
      using (DirectoryEntry entry = new DirectoryEntry(path))
      {
        if (entry == null)
        {
          throw new InvalidOperationException("IIS virtual folder must exist to set application mapping");
        }

        PropertyValueCollection pvc = entry.Properties["ScriptMaps"];
        if (pvc == null)
        {
          throw new InvalidOperationException("IIS Script map not found");
        }

        const char separator = ',';

        // A script map entry is extension, DLL path, flags and verbs joined by commas, e.g.
        // ".xyz,C:\...\aspnet_isapi.dll,1,GET,POST".
        StringBuilder sb = new StringBuilder(extension);
        sb.Append(separator);
        sb.Append(VirtualFolder.GetAspNetIsapiDllPath(frameworkVersion));
        sb.Append(separator);
        sb.Append("1"); // flag to indicate whether script engine is checked
        sb.Append(separator);
        sb.Append(verbs);

        // An existing mapping for the same extension is replaced in place, so repeated calls do not
        // add duplicates.
        int mapIndex = VirtualFolder.IndexOfMapEntry(pvc, extension);
        if (mapIndex >= 0)
        {
          pvc[mapIndex] = sb.ToString();
        }
        else
        {
          pvc.Add(sb.ToString());
        }

        // Nothing is written to IIS until this commit.
        entry.CommitChanges();
      }
    }

    #endregion

    #region Private Methods

    #region OverLoads

    /// <summary>
    /// Gets the default AspNet ISAPI DLL path stored in the registery for the current .Net framework version.
    /// Returns the 1.1 default path if no such entry is in the registery.
    /// </summary>
    /// <returns>Path of aspnet_isapi.dll.</returns>
    static string GetAspNetIsapiDllPath(int frameworkVersion)
    {
      // Version 2 returns a fixed path without consulting the registry or checking the file.
      if (frameworkVersion == 2)
      {
        return @"C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll";
      }

      // if we have to search for it, we'll default to 1.1

      string defaultPath = @"C:\WINDOWS\Microsoft.NET\Framework\v1.1.4322\aspnet_isapi.dll";

      RegistryKey aspnetKey = null;
      RegistryKey currentVersionKey = null;

      try
      {
        // A missing key or value leads to a NullReferenceException, which the catch below turns
        // into the default path.
        aspnetKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\ASP.NET");
        string version = aspnetKey.GetValue("RootVer") as string;
        currentVersionKey = aspnetKey.OpenSubKey(version);
        // A missing DllFullPath yields defaultPath; a non-string value becomes null through "as"
        // and also falls back.
        string finalResult = currentVersionKey.GetValue("DllFullPath", defaultPath) as string;
        if (finalResult == null)
        {
          return defaultPath;
        }
        else
        {
          return finalResult;
        }
      }
      catch
      {
        // default to the path from above
        return defaultPath;
      }
      finally
      {
        if (currentVersionKey != null)
        {
          currentVersionKey.Close();
        }

        if (aspnetKey != null)
        {
          aspnetKey.Close();
        }
      }
    }

    /// <summary>
    /// Searches the script map for the index containing a mapping for the passed extension.
    /// Returns -1 if no such mapping exists.
    /// </summary>
    static int IndexOfMapEntry(PropertyValueCollection scriptMap, string extension)
    {
      try
      {
        for (int i = 0; true; i++)
        {
          const char delimiter = ',';
          string[] currentMapping = ((string) scriptMap[i]).Split(delimiter);
          // Matches on the first comma-separated field ignoring case, so ".ASPX" finds an ".aspx"
          // entry.
          if (currentMapping.Length >= 1 && String.Compare(currentMapping[0], extension, true) == 0)
          {
            return i;
          }
        }
      }
      catch
      {
      }

      return -1;
    }

    #endregion

    /// <summary>
    /// Get all the folders in IIS that match the passed schema class. Returns an
    /// empty collection if an error occurs.
    /// </summary>
    /// <param name="schemaClass"></param>
    /// <returns></returns>
    private static StringCollection GetFoldersMatchingSchemaClass(string schemaClass)
    {
      DirectoryEntry root = null;

      try
      {
        root = new DirectoryEntry(iisRootPath);
        StringCollection folderNames = new StringCollection();

        foreach (DirectoryEntry child in root.Children)
        {
          // The schema class comparison is case-sensitive.
          if (String.Compare(child.SchemaClassName, schemaClass) == 0)
          {
            folderNames.Add(child.Name);
          }
          child.Dispose();
        }

        return folderNames;
      }
      catch
      {
        // Any error yields an empty collection, so callers cannot tell "no folders" from "IIS
        // unreachable".
        return new StringCollection();
      }
      finally
      {
        if (root != null)
        {
          root.Close();
        }
      }
    }

    /// <summary>
    /// Returns a string with no trailing slash (/ or \)
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private static string RemoveSlash(string path)
    {
      // Only one trailing slash is removed: "C:\a\\" becomes "C:\a\".
      if (path.EndsWith("/") || path.EndsWith(@"\"))
      {
        return path.Remove(path.Length - 1, 1);
      }

      return path;
    }

    #endregion
  }
}
