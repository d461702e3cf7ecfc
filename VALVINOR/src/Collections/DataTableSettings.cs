using VALVINOR.Core;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace VALVINOR.Collections;

/// <summary>
/// Параметры таблицы <see cref="DataTable"/>, преобразуемые в таблицу.
/// </summary>
[DataContract]
public class DataTableSettings : ICompilableType<DataTable>
{
    /// <summary>
    /// The default name is "DataTableSettingsTable".
    /// </summary>
    DataTable _table = new DataTable() { TableName = DefaultTableName };
    private const string DefaultTableName = nameof(DataTableSettings) + "Table";

    /// <summary>
    /// Serialized member. Deserialization assigns through the setter, which restores the default
    /// name when the table name is empty.
    /// </summary>
    [DataMember]
    public DataTable Table
    {
        get => _table;
        set
        {
            _table = value;
            //из-за разного поведения при сериализации и десериализации значения DefaultTableName
            if (_table.TableName == string.Empty)
                _table.TableName = DefaultTableName;
        }
    }

    /// <inheritdoc/>
    public DataTable Build() => Table;

    /// <inheritdoc/>
    public void Compile(Func<string, object?> compileFunc) { }
}
