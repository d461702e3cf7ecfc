/*
 * Writes DataContract XML for scripts, projects and parameters to FilePath through an injected
 * IFileSystem, and reads it back. A single static ReaderWriterLockSlim, shared by every instance,
 * guards file access. Save serializes into memory first and only then overwrites the file under
 * the write lock. The read methods go through ReadFile, which reports a missing or unreadable file
 * through an out exception instead of throwing. TryRead falls back to rewriting failing steps as
 * UnresolvedStep. Static helpers, which use System.IO directly, manage the "~$" temp file beside a
 * file, probe access, and search up the folder tree for a .pixproj.
 */
namespace VALVINOR.Logic.Savers;

using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using VALVINOR.Core;
using VALVINOR.Loggers;

public class FileSaver : PropertyChangedCatcher, ISaver
{
    /// <summary>
    /// Read once per process from the entry assembly; it feeds the version floor below.
    /// </summary>
    private static readonly Version _assemblyVersion = Assembly.GetEntryAssembly()!.GetName().Version!;
    /// <summary>
    /// Static, so reads and writes from all FileSaver instances in the process are serialized
    /// against each other.
    /// </summary>
    private static readonly ReaderWriterLockSlim _lock = new();
    /// <summary>
    /// For example, "C:\dir\a.xml" has the temp file "C:\dir\~$a.xml".
    /// </summary>
    private const string _tempFilesPrefix = "~$";

    private readonly IFileSystem _fileSystem;
    private readonly EngineLogger _logger;

    /// <summary>
    /// Convenience overload that uses the real disk through System.IO.Abstractions.
    /// </summary>
    public FileSaver(string path) : this(new System.IO.Abstractions.FileSystem(), path) { }

    public FileSaver(IFileSystem fileSystem, string path)
    {
        _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        FilePath = path;
        _logger = new EngineLogger(NLog.LogManager.GetLogger("RobotLogger"));
    }

    private Version currentVersion = _assemblyVersion > new Version(3, 0, 0, 0) ? _assemblyVersion : new Version(3, 0, 0, 1);

    /// <remarks>
    /// Если указанное значение совпадает с уже существующим,
    /// свойство не будет перезаписано, PropertyChangedEvent не будет вызвано.
    /// </remarks>
    public Version CurrentVersion
    {
        get => currentVersion;
        set
        {
            if (currentVersion == value)
                return;

            currentVersion = value;
            RaisePropertyChanged();
        }
    }

    private string filePath;

    /// <remarks>
    /// Если указанное значение совпадает с уже существующим,
    /// свойство не будет перезаписано, PropertyChangedEvent не будет вызвано.
    /// </remarks>
    public string FilePath
    {
        get => filePath;
        set
        {
            if (string.Equals(filePath, value, StringComparison.Ordinal))
                return;

            filePath = value;
            RaisePropertyChanged();
        }
    }

    public static string GetFileName(string filePath)
    {
        return Path.GetFileName(filePath);
    }

    public static string GetTempFilePath(string filePath)
    {
        // A bare name like "a.xml" has no directory, so the result is just "~$a.xml".
        return Path.Combine(Path.GetDirectoryName(filePath) ?? string.Empty, _tempFilesPrefix + GetFileName(filePath));
    }

    public static bool TempFileExists(string filePath)
    {
        using (_lock.GetReadLock())
        {
            string tempFilePath = GetTempFilePath(filePath);
            return File.Exists(tempFilePath);
        }
    }

    public static void DeleteTempFile(string filePath)
    {
        string tempFilePath = GetTempFilePath(filePath);

        // The upgradeable read lock lets the existence check and the delete run without another
        // writer changing the file in between; it upgrades to write only when a file is there.
        using (_lock.GetUpgradeableReadLock())
        {
            if (File.Exists(tempFilePath))
                using (_lock.GetWriteLock())
                    File.Delete(tempFilePath);
        }
    }

    /// <summary>
    /// Opens and immediately closes the file; any exception, such as a missing file or a denied
    /// access, yields false.
    /// </summary>
    public static bool IsReadable(string filePath)
    {
        Stream? stream = null;
        try
        {
            stream = File.OpenRead(filePath);
            return stream.CanRead;
        }
        catch
        {
            return false;
        }
        finally
        {
            stream?.Dispose();
        }
    }

    /// <summary>
    /// File.OpenWrite opens with OpenOrCreate, so probing a missing path in a writable folder
    /// leaves an empty file behind.
    /// </summary>
    public static bool IsWritable(string filePath)
    {
        Stream? stream = null;
        try
        {
            stream = File.OpenWrite(filePath);
            return stream.CanWrite;
        }
        catch
        {
            return false;
        }
        finally
        {
            stream?.Dispose();
        }
    }

    [Obsolete]
    public T? Read<T>(out Exception? exception)
        where T : class
    {
        try
        {
            exception = null;
            var serializer = new DataContractSerializer(typeof(T), ActivityManager.SerializableTypes);
            // ReadFile overwrites the exception; deserialization runs only when the read
            // succeeded.
            string str = ReadFile(out exception);

            return exception is null ? Deserialize<T>(serializer, str) : null;
        }
        catch (Exception ex)
        {
            exception = ex;
            return null;
        }
    }

    /// <summary>
    /// Reads the given path rather than FilePath, outside the lock; any failure is logged and
    /// whatever list was built is returned.
    /// </summary>
    public List<Parameter> ReadParametersFromFile(string path)
    {
        List<Parameter> param = new();
        if (File.Exists(path))
        {
            try
            {
                XDocument xDocument = XDocument.Parse(File.ReadAllText(path));
                var serializer = new DataContractSerializer(typeof(Parameter), ActivityManager.SerializableTypes);
                // Matching on the local name ignores XML namespaces; OfType then drops elements
                // that deserialize to something other than a Parameter.
                IEnumerable<XElement>? parametersXml = xDocument.Descendants()
                    .Where(el => el.Name.LocalName == "Parameter");
                param.AddRange(parametersXml.Select(step => Deserialize<Parameter>(serializer, step.ToString())).OfType<Parameter>());
            }
            catch (Exception e)
            {
                _logger.Error("Error read script.", e);
            }
        }
        return param;
    }

    public Script? ReadScript(out Exception? exception)
    {
        return TryRead(out var script, out exception) ? script : null;
    }

    public RobotizationProject? ReadProject(out Exception? exception)
    {
        // Created outside the try, so a failure to build the serializer propagates to the caller.
        var serializer = new DataContractSerializer(typeof(RobotizationProject), ActivityManager.SerializableTypes);

        try
        {
            string str = ReadFile(out exception);
            if (exception is not null)
                return null;

            var result = Deserialize<RobotizationProject>(serializer, str);

            if (result is null)
                return null;

            // The loaded project gets this saver's path, so later saves go back to the same file.
            result.FilePath = FilePath;
            return result;
        }
        catch (Exception ex)
        {
            exception = ex;
            return null;
        }
    }

    public void Save<T>(T objectToSave) where T : IRobotizationFile
    {
        // Stamps the caller's object itself before it is written.
        objectToSave.PlatformVersion = CurrentVersion;
        var serializer = new DataContractSerializer(typeof(T), ActivityManager.SerializableTypes);
        var settings = new XmlWriterSettings
        {
            CloseOutput = false, // do not close the underlying stream after serializing.
            Indent = true        // enables proper xml formatting.
        };

        // Serializing into memory first means a WriteObject failure never reaches File.Create, so
        // the existing file stays intact.
        var stream = new MemoryStream();
        using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
        {
            serializer.WriteObject(xmlWriter, objectToSave);
        }
        // Rewind so that CopyTo writes from the start of the serialized XML.
        stream.Position = 0;

        using (_lock.GetWriteLock())
        {
            string? directoryFilePath = _fileSystem.Path.GetDirectoryName(FilePath);
            // A bare file name has an empty directory, so there is nothing to create.
            if (directoryFilePath is { Length: > 0 })
                _ = _fileSystem.Directory.CreateDirectory(directoryFilePath);

            // File.Create truncates an existing file before the copy.
            using var fs = _fileSystem.File.Create(FilePath);
            stream.CopyTo(fs);
        }
    }

    public bool TryRead(out Script? result, out Exception? exception)
    {
        result = null;
        exception = null;

        var serializer = new DataContractSerializer(typeof(Script), ActivityManager.SerializableTypes);
        string str = ReadFile(out exception);
        if (exception is not null)
            return false;

        Script? deserializedScript;

        // Plain deserialize first. On any failure, ParseScript rebuilds the XML with unloadable
        // steps turned into UnresolvedStep, and the result is read again.
        try
        {
            deserializedScript = Deserialize<Script>(serializer, str);
        }
        catch
        {
            try
            {
                string parsedScript = ParseScript(serializer, str);
                deserializedScript = Deserialize<Script>(serializer, parsedScript);
            }
            catch (SerializationException ex)
            {
                // Pulls the line, position, activity name and library out of the serializer's
                // message for the localized text; the original stays as the inner exception.
                GetExceptionInfo(ex, out string line, out string position, out string nameActivity, out string dll);
                exception = new SerializationException(
                    string.Format(
                        Properties.LocalizedStrings.FileSaver_SerializationException,
                        line,
                        position,
                        dll,
                        nameActivity),
                    ex);
                return false;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        // Null when the root object is not a Script, since Deserialize casts with as.
        if (deserializedScript is null)
            return false;

        deserializedScript.Path = FilePath;
        result = deserializedScript;
        return true;
    }

    /// <summary>
    /// Returns null when FilePath itself loads as a project. Otherwise it returns the first
    /// *.pixproj found in the file's folder or any ancestor, and null on any exception or when none
    /// exists.
    /// </summary>
    public string? GetRobotizationProjectPath()
    {
        if (ReadProject(out _) is not null)
            return null;

        string? folder = Path.GetDirectoryName(FilePath);
        if (folder is not null)
        {
            try
            {
                string? projectPath = FindPixprojFile(folder);
                if (projectPath is not null)
                    return projectPath;
            }
            catch
            {
                return null;
            }
        }

        string? parentFolder = folder;
        // Climbs from the file's folder upward: for "C:\a\b\s.xml" it checks C:\a\b, C:\a, then
        // C:\, where GetDirectoryName returns null and the loop stops.
        while (!string.IsNullOrEmpty(parentFolder))
        {
            try
            {
                string? projectPath = FindPixprojFile(parentFolder);
                if (projectPath is not null)
                    return projectPath;

                parentFolder = Path.GetDirectoryName(parentFolder);
            }
            catch
            {
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// A file that can't be read gives no parameters, with its error in exception. Otherwise nothing
    /// is caught here: XML parse and deserialization errors propagate to the caller.
    /// </summary>
    public List<Parameter> ReadParametrs(out Exception? exception)
    {
        string text = ReadFile(out exception);
        if (exception != null)
            return new List<Parameter>();

        var parasXml = XDocument.Parse(text);
        var serializer = new DataContractSerializer(typeof(Parameter), ActivityManager.SerializableTypes);
        return parasXml.Descendants()
            .Where(x => x.Name.LocalName == "Parameter")
            .Select(x => Deserialize<Parameter>(serializer, x.ToString()))
            .OfType<Parameter>().ToList();
    }

    public IEnumerable<string> ReadActivities(out Exception? exception)
    {
        string str = ReadFile(out exception);
        if (exception != null)
            return Array.Empty<string>();

        try
        {
            var scriptFormatXml = XDocument.Parse(str);
            // The returned query is lazy over the parsed document and yields the text of each
            // _activityFullName element.
            return scriptFormatXml.Descendants()
                .Where(el => el.Name.LocalName == "_activityFullName")
                .Select(el => el.Value);
        }
        catch (Exception ex)
        {
            exception = ex;
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// Runs under the shared read lock. A missing file gives a FileNotFoundException with a
    /// localized message; any other read error is captured. Both return an empty string.
    /// </summary>
    private string ReadFile(out Exception? exception)
    {
        using (_lock.GetReadLock())
        {
            if (!_fileSystem.File.Exists(FilePath))
            {
                exception = new FileNotFoundException(string.Format(Properties.LocalizedStrings.ScriptPathError_WrongPath, FilePath));
                return "";
            }

            try
            {
                exception = null;
                return _fileSystem.File.ReadAllText(FilePath);
            }
            catch (Exception ex)
            {
                exception = ex;
                return "";
            }
        }
    }

    private static string? FindPixprojFile(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
            return null;

        // Returns the first match in enumeration order, which the file system decides; only the
        // top directory is searched.
        return Directory.EnumerateFiles(directoryPath, "*.pixproj", SearchOption.TopDirectoryOnly).FirstOrDefault();
    }

    private static T? Deserialize<T>(DataContractSerializer serializer, string str)
        where T : class
    {
        // XML or contract errors throw; a root of another type gives null through as.
        using var reader = XmlReader.Create(new StringReader(str));

        return serializer.ReadObject(reader) as T;
    }

    /// <summary>
    /// Builds a shell copy whose first Childs element is emptied and uses it as a test harness.
    /// Each AbstractStep from the original is tried alone inside it. Failing steps are rewritten in
    /// the original document, which is returned as text.
    /// </summary>
    private static string ParseScript(DataContractSerializer serializer, string str)
    {
        var scriptFormatXml = XDocument.Parse(str);
        var shellXml = new XDocument(scriptFormatXml);
        GetFirstDescendantNodeByName(shellXml, "Childs").RemoveNodes();

        // The Logic element's Id attribute is later written into each tested step's Parent
        // reference.
        string logicId = GetFirstDescendantNodeByName(shellXml, "Logic").Attributes()
            .First(x => x.Name.LocalName.Contains("Id")).Value;

        foreach (XElement step in scriptFormatXml.Descendants().Where(el => el.Name.LocalName == "AbstractStep"))
            ParseStepsSafe(serializer, shellXml, step, logicId);

        return scriptFormatXml.ToString();
    }

    private static readonly Regex ErrorLine = new(@"(?<=\ line)\s+\d+", RegexOptions.Compiled);
    private static readonly Regex ErrorPosition = new(@"(?<=\ position)\s+\d+", RegexOptions.Compiled);
    /// <summary>
    /// Spans from a slash to the next colon and apostrophe; for the last match "/Lib:Act'" the code
    /// gives dll "Lib" and name "Act'", keeping the apostrophe.
    /// </summary>
    private static readonly Regex ErrorDllAndName = new(@"\/.*?:.*?'", RegexOptions.Compiled);

    private static void GetExceptionInfo(SerializationException serializationException, out string line, out string position, out string nameActivity, out string dll)
    {
        line = ErrorLine.Match(serializationException.Message).Value.Trim();
        position = ErrorPosition.Match(serializationException.Message).Value.Trim();
        var matches = ErrorDllAndName.Matches(serializationException.Message);
        nameActivity = "";
        dll = "";
        if (matches.Count > 0)
        {
            string dllAndName = matches.Last().Value;
            int colonIndex = dllAndName.LastIndexOf(':');
            int slashIndex = dllAndName.LastIndexOf('/');
            if (colonIndex != -1)
            {
                nameActivity = dllAndName[(colonIndex + 1)..].Trim();
                if (slashIndex != -1)
                {
                    int lenDll = colonIndex - slashIndex - 1;
                    if (dllAndName.Length - slashIndex - 1 >= lenDll)
                        dll = dllAndName.Substring(slashIndex + 1, lenDll).Trim();
                }
            }
        }
    }

    /// <summary>
    /// Tries the whole step on a copy. If that fails and the step has children, it retries the
    /// parent stripped of them, marks the parent unresolved if it still fails, then recurses into
    /// each child. A childless failing step is marked directly. Steps that load are left unchanged.
    /// </summary>
    private static void ParseStepsSafe(DataContractSerializer serializer, XDocument document, XElement step, string logicId)
    {
        var copyStep = new XElement(step);
        if (!ParseStepSafe(serializer, document, copyStep, logicId))
        {
            var strippedStep = new XElement(step);
            IEnumerable<XElement> nodeChilds = GetChildrenAbstractStep(strippedStep);
            if (nodeChilds.Any())
            {
                nodeChilds.Remove();
                if (!ParseStepSafe(serializer, document, strippedStep, logicId))
                    PrepareStepAsUnresolvedStep(step);

                nodeChilds = GetChildrenAbstractStep(step);
                if (nodeChilds.Any())
                    foreach (XElement childStep in nodeChilds)
                        ParseStepsSafe(serializer, document, childStep, logicId);
            }
            else
            {
                PrepareStepAsUnresolvedStep(step);
            }
        }
    }

    /// <summary>
    /// The type attribute is matched by local name, so xsi:type is rewritten. Emptying
    /// PropertyValues drops the settings the unknown type could not load.
    /// </summary>
    private static void PrepareStepAsUnresolvedStep(XElement step)
    {
        step.Attributes().First(x => x.Name.LocalName == "type").Value = "UnresolvedStep";
        step.Nodes().OfType<XElement>()
                        .First(x => x.Name.LocalName == "PropertyValues")
                        .Value = "";
    }

    private static IEnumerable<XElement> GetChildrenAbstractStep(XElement element)
    {
        return element.Nodes().OfType<XElement>()
             .First(x => x.Name.LocalName == "Childs")
             .Nodes().OfType<XElement>()
             .Where(x => x.Name.LocalName == "AbstractStep");
    }

    /// <summary>
    /// Points the step's Parent reference at the Logic id so it resolves inside the shell, then
    /// round-trips the shell through text and deserializes it. Childs is cleared afterwards whether
    /// or not this succeeds, so the next test starts empty.
    /// </summary>
    private static bool ParseStepSafe(DataContractSerializer serializer, XDocument document, XElement step, string logicId)
    {
        step.DescendantNodes().OfType<XElement>().First(x => x.Name.LocalName == "Parent")
            .Attributes().First(x => x.Name.LocalName.Contains("Ref")).Value = logicId;
        bool successful = true;
        try
        {
            GetFirstDescendantNodeByName(document, "Childs").Add(step);
            using var r = XmlReader.Create(new StringReader(document.ToString()));
            _ = serializer.ReadObject(r);
        }
        catch
        {
            successful = false;
        }
        GetFirstDescendantNodeByName(document, "Childs").RemoveNodes();
        return successful;
    }

    /// <summary>
    /// First throws InvalidOperationException when no element has that local name.
    /// </summary>
    private static XElement GetFirstDescendantNodeByName(XDocument document, string name)
    {
        return document.DescendantNodes().OfType<XElement>().First(x => x.Name.LocalName == name);
    }
}
