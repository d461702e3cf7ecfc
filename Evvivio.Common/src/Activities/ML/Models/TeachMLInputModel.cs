/*
 * Plain input for a training run: the data file path, the column descriptions and the CSV
 * delimiter.
 */
using System.Collections.Generic;

namespace Activities.ML.Models;

public class TeachMLInputModel
{
    public string TrainingDataFilePath { get; set; }
    public List<ColumnDescription> ColumnData { get; set; }
    public char CsvDelimeter { get; set; }
}
