using Activities.ML.Models;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Reactive;
using VALVINOR.Logic;

namespace Studio.ViewModels.MLWizard.NewViewModels;

/// <summary>
/// Sets up a model's training: the data file, its delimiter, and its columns with their kind, the
/// label and the columns used. Every change goes straight into the input model.
/// </summary>
public class TeachMLWizardViewModel : ReactiveObject
{
    private readonly IFileSystem _fileSystem;
    private string? _trainingDataFilePath;
    private string _delimiter;
    private string? _error;

    public TeachMLWizardViewModel(IFileSystem fileSystem, TeachMLInputModel input)
    {
        _fileSystem = fileSystem;
        Input = input;
        input.ColumnData ??= new List<ColumnDescription>();
        if (input.CsvDelimeter == default)
            input.CsvDelimeter = ',';
        _trainingDataFilePath = input.TrainingDataFilePath;
        _delimiter = input.CsvDelimeter.ToString();
        Columns = new ObservableCollection<ColumnDescription>(input.ColumnData);

        ReadColumnsCommand = ReactiveCommand.Create(ReadColumns,
            this.WhenAnyValue(x => x.TrainingDataFilePath, x => x.Delimiter, (path, delimiter) => !string.IsNullOrEmpty(path) && delimiter?.Length == 1));
    }

    public TeachMLInputModel Input { get; }

    public AbstractStep? Step { get; init; }

    public StepPropertyValue? StepPropertyValue { get; init; }

    public ScriptDocument? ScriptDocument { get; init; }

    public IReadOnlyList<ColumnType> ColumnTypes { get; } = Enum.GetValues<ColumnType>();

    public ObservableCollection<ColumnDescription> Columns { get; }

    public string? TrainingDataFilePath
    {
        get => _trainingDataFilePath;
        set
        {
            this.RaiseAndSetIfChanged(ref _trainingDataFilePath, value);
            Input.TrainingDataFilePath = value!;
        }
    }

    /// <summary>
    /// One character; the input keeps the last valid one.
    /// </summary>
    public string Delimiter
    {
        get => _delimiter;
        set
        {
            this.RaiseAndSetIfChanged(ref _delimiter, value);
            if (value?.Length == 1)
                Input.CsvDelimeter = value[0];
        }
    }

    public string? Error
    {
        get => _error;
        private set => this.RaiseAndSetIfChanged(ref _error, value);
    }

    public ReactiveCommand<Unit, Unit> ReadColumnsCommand { get; }

    /// <summary>
    /// Takes the column names from the file's first line and each column's kind from its second:
    /// true/false is Boolean, a number is Numeric, the rest is Text. Every column is used and the
    /// last one is the label.
    /// </summary>
    public void ReadColumns()
    {
        Error = null;
        string[] lines;
        try
        {
            // A relative path is taken from the project's folder.
            var path = TrainingDataFilePath!;
            if (!_fileSystem.Path.IsPathRooted(path) && ScriptDocument is not null)
                path = _fileSystem.Path.Combine(ScriptDocument.ProjectTree?.DirectoryPath ?? ScriptDocument.Catalog, path);
            lines = _fileSystem.File.ReadLines(path).Take(2).ToArray();
        }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException or ArgumentException)
        {
            Error = ex.Message;
            return;
        }

        var delimiter = Input.CsvDelimeter;
        var names = lines.Length > 0 ? lines[0].Split(delimiter) : [];
        var sample = lines.Length > 1 ? lines[1].Split(delimiter) : [];

        Columns.Clear();
        for (var i = 0; i < names.Length; i++)
        {
            Columns.Add(new ColumnDescription
            {
                ColumnName = names[i].Trim(),
                ColumnIndex = i,
                ColumnType = i < sample.Length ? KindOf(sample[i].Trim()) : ColumnType.Text,
                IsUsed = true,
                IsLabel = i == names.Length - 1,
            });
        }
        Input.ColumnData = Columns.ToList();
    }

    public static ColumnType KindOf(string value)
    {
        if (bool.TryParse(value, out _))
            return ColumnType.Boolean;
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            return ColumnType.Numeric;
        return ColumnType.Text;
    }
}
