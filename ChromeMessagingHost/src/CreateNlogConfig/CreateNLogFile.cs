/*
 * Builds a minimal NLog XML configuration in memory and writes it to the given path. CreateFile
 * replaces the shared static document, SetInfo fills in one file target and one rule that sends
 * every logger's output to that target, and SaveFile serializes the result with XmlSerializer.
 * SetInfo must run before SaveFile, because both work on the same static field. The classes below
 * mirror the schema: Nlog is the root element in the NLog namespace, Targets and Rules are its
 * child elements, and the target and rule settings are written as XML attributes.
 */
using System;
using System.IO;
using NLog;

namespace ChromeMessagingHost.CreateNlogConfig;

internal static class CreateNLogFile
{
    /// <summary>
    /// Holds the document between SetInfo and SaveFile; it is shared by all calls.
    /// </summary>
    private static Nlog _nlog;

    public static void CreateFile(string path)
    {
        // A fresh instance means targets or rules from an earlier call never carry over.
        _nlog = new Nlog();
        SetInfo();
        SaveFile(path);
    }

    private static void SetInfo()
    {       
        // Inside the interpolated string, "${{" yields a literal "${", so NLog receives its own
        // ${processdir} and ${date:...} renderers. The result is one log file per day in the
        // process directory. Layout appends the full exception text after the message when an
        // exception is present.
        var target = new NlogTargetsTarget
        {  
            FileName = $"${{processdir}}/Log ${{date:format=dd.MM.yyyy}}.txt",
            ConcurrentWrites = true,
            KeepFileOpen = true,
            Layout = "${longdate} ${logger} ${message}${exception:format=ToString}",
            Name = "logfile"
        };

        // Name "*" matches every logger, and Info is the lowest level written. WriteTo must equal
        // the target's Name, "logfile", or the rule points at nothing.
        var logger = new NlogRulesLogger
        {
            Name = "*", Minlevel = "Info", WriteTo = "logfile"
        };

        // Each of Targets and Rules holds exactly one element.
        _nlog.Targets = new NlogTargets {Target = target};
        _nlog.Rules = new NlogRules {Logger = logger};
    }

    private static void SaveFile(string path)
    {
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Nlog));
        // FileMode.Create overwrites an existing file. The containing directory must already
        // exist, otherwise the FileStream constructor throws.
        using (var stream = new FileStream(path, FileMode.Create))
        {
            serializer.Serialize(stream, _nlog);
        }
    }   
}




[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.nlog-project.org/schemas/NLog.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.nlog-project.org/schemas/NLog.xsd", IsNullable=false)]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class Nlog {
    
    private NlogTargets targetsField;

    private NlogRules rulesField;
    
    public NlogTargets Targets {
        get {
            return this.targetsField;
        }
        set {
            this.targetsField = value;
        }
    }
    
    public NlogRules Rules {
        get {
            return this.rulesField;
        }
        set {
            this.rulesField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.nlog-project.org/schemas/NLog.xsd")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class NlogTargets {
    
    private NlogTargetsTarget targetField;
        
    public NlogTargetsTarget Target {
        get {
            return this.targetField;
        }
        set {
            this.targetField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.nlog-project.org/schemas/NLog.xsd")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class NlogTargetsTarget {
    private string nameField;

    private string layoutField;

    private string fileNameField;

    private bool concurrentWritesField;

    private bool keepFileOpenField;
    
    /// <summary>
    /// Written as the xsi:type attribute, and the getter always returns "File". XmlSerializer only
    /// writes public read/write properties, so the empty setter is needed; any value read back is
    /// discarded.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("type", Namespace="http://www.w3.org/2001/XMLSchema-instance")]
    public string XsiType
    {
        get => "File";
        set { }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Layout {
        get {
            return this.layoutField;
        }
        set {
            this.layoutField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string FileName {
        get {
            return this.fileNameField;
        }
        set {
            this.fileNameField = value;
        }
    }
    
    /// <summary>
    /// XmlSerializer writes booleans as "true" or "false".
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool ConcurrentWrites {
        get {
            return this.concurrentWritesField;
        }
        set {
            this.concurrentWritesField = value;
        }
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool KeepFileOpen {
        get {
            return this.keepFileOpenField;
        }
        set {
            this.keepFileOpenField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.nlog-project.org/schemas/NLog.xsd")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class NlogRules {
    
    private NlogRulesLogger loggerField;
    
    public NlogRulesLogger Logger {
        get {
            return this.loggerField;
        }
        set {
            this.loggerField = value;
        }
    }
}

[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.nlog-project.org/schemas/NLog.xsd")]
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class NlogRulesLogger {
    
    private string nameField;
    
    private string minlevelField;
    
    private string writeToField;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Minlevel {
        get {
            return this.minlevelField;
        }
        set {
            this.minlevelField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string WriteTo {
        get {
            return this.writeToField;
        }
        set {
            this.writeToField = value;
        }
    }
}
