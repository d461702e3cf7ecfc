namespace Activities.ML.Models;

/// <summary>
/// The kinds of column that a training data file holds.
/// </summary>
public enum ColumnType
{
    Text,
    Numeric,
    Boolean
}
