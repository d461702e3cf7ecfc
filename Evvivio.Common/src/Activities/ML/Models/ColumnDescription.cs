/*
 * Plain data for one training-data column: its name, type, position, and label and use flags.
 */
using System;

namespace Activities.ML.Models;

public class ColumnDescription
{
    public String ColumnName { get; set; }

    public ColumnType ColumnType { get; set; }

    public int ColumnIndex { get; set; }

    public bool IsLabel { get; set; }

    public bool IsUsed { get; set; }
};
