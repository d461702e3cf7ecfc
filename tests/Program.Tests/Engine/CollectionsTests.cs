/*
 * Checks the collections and settings objects that carry runtime data: context snapshots keyed by
 * step ID, dictionary and data table settings, and expression argument lists and their items.
 * Several tests pass an object through DataContractObjectCloner and compare, to show that the
 * copied form keeps keys, names and change notifications. Dictionary settings must be compiled
 * before they are built, and each compile replaces the values of the one before.
 */
using System.ComponentModel;
using System.Data;
using Evvivio.Activities;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using Xunit;

namespace Program.Tests.Engine;

public class CollectionsTests
{
    [Fact]
    public void Snapshots_survive_cloning_with_case_insensitive_trimmed_step_ids()
    {
        var context = new Context();
        // Two variables whose names differ only by case are both kept, and the snapshot reads each
        // back by its exact name.
        context.Add("Total", "Script", DataElementType.Variable, typeof(int), 5, 0, false);
        context.Add("total", "Script", DataElementType.Variable, typeof(string), "five", 0, false);
        var collection = new ContextSnapshotCollection();
        // The step ID is stored with spaces around it; lookups trim and ignore case, so " step1",
        // " STEP1" and "STEP1" all find it.
        collection.Add(" Step1 ", context.ToSnapshot());

        var clone = DataContractObjectCloner.Clone(collection);

        // Reading by key and by position gives the same snapshot instance.
        Assert.Same(collection[" step1"], collection[0]);
        Assert.True(collection.ContainsKey(" step1 ") && collection.TryGetValue(" STEP1", out var found) && found == collection[0]);
        var snapshot = clone["STEP1"];
        Assert.Equal(5, snapshot["Total"]);
        Assert.Equal("five", snapshot["total"]);
        Assert.Same(snapshot, clone[0]);
        // "step1" clashes with " Step1 " once trimmed and compared without case, and a blank ID is
        // refused.
        Assert.Throws<ArgumentException>(() => collection.Add("step1", new ContextSnapshot()));
        Assert.Throws<ArgumentException>(() => collection.Add(" ", new ContextSnapshot()));
        Assert.Throws<KeyNotFoundException>(() => collection["other"]);
    }

    [Fact]
    public void A_snapshot_rejects_empty_and_repeated_names()
    {
        var snapshot = new ContextSnapshot();
        snapshot.Add("a", 1);

        Assert.Throws<ArgumentException>(() => snapshot.Add("", 1));
        Assert.Throws<ArgumentException>(() => snapshot.Add("a", 2));
    }

    [Fact]
    public void Dictionary_settings_compile_then_build()
    {
        var settings = new DictionarySettings();
        settings.ArgumentsToCompile.Add(new ArgumentItem { ArgumentName = "a", Expression = "1 + 1" });
        settings.ArgumentsToCompile.Add(new ArgumentItem { ArgumentName = "b", Expression = "x" });

        // Build before any Compile throws.
        Assert.Throws<InvalidOperationException>(() => settings.Build());
        // The second Compile replaces the results of the first: by length "1 + 1" would have
        // become 5, but upper-casing keeps "1 + 1", and "x" becomes "X".
        settings.Compile(expression => expression.Length);
        settings.Compile(expression => expression.ToUpperInvariant());

        Assert.Equal(new Dictionary<string, object> { ["a"] = "1 + 1", ["b"] = "X" }, settings.Build());
        // A null compiler is refused.
        Assert.Throws<ArgumentNullException>(() => settings.Compile(null));
    }

    [Theory]
    [InlineData("People", "People")]
    [InlineData("", "DataTableSettingsTable")]
    public void Data_table_settings_keep_their_table_name_through_serialization(string name, string expected)
    {
        // A table without a name comes back as DataTableSettingsTable, so a name is supplied on
        // the way through the copy; a named table keeps its own name.
        var settings = new DataTableSettings { Table = new DataTable(name) };
        settings.Table.Columns.Add("Name");
        settings.Table.Rows.Add("Ann");

        var clone = DataContractObjectCloner.Clone(settings);

        Assert.Equal(expected, clone.Build().TableName);
        Assert.Equal("Ann", clone.Table.Rows[0]["Name"]);
    }

    [Fact]
    public void Expression_arguments_clone_give_a_context_and_format_their_count()
    {
        var arguments = new ExpressionArguments { new ArgumentItem { ArgumentName = "a", Expression = "1" } };
        arguments.ExecutedValues["a"] = 1;
        arguments.ExecutedValues["n"] = null;

        // The clone copies each item into a new instance but starts with no executed values.
        var clone = (ExpressionArguments)arguments.Clone();
        // The context is built from ExecutedValues, not from the items: two parameters, each typed
        // by its value, with the null value giving a null type.
        var context = arguments.ToContext();

        Assert.NotSame(arguments[0], clone[0]);
        Assert.Equal("1", clone[0].Expression);
        Assert.Empty(clone.ExecutedValues);
        Assert.Equal(new[] { "a", "n" }, context.Select(v => v.Name));
        Assert.All(context, v => Assert.Equal(DataElementType.Parameter, v.ElementType));
        Assert.Equal(typeof(int), context["a"].Type);
        Assert.Null(context["n"].Type);
        // The text counts the items, one here, not the executed values.
        Assert.Equal("Arguments: 1", arguments.ToString());
    }

    [Fact]
    public void Argument_error_strings_notify_on_made_loaded_and_cloned_items_each_of_their_own()
    {
        var made = new ArgumentItem { ArgumentName = "a" };
        // The same checks run on an item made directly, one passed through the data-contract
        // cloner and one copied by Clone.
        foreach (var item in new[] { made, DataContractObjectCloner.Clone(made), (ArgumentItem)made.Clone() })
        {
            var changed = new List<string>();
            item.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            item.NameErrors.Add("bad name");
            item.ValueErrors.Add("bad value");

            Assert.Equal("bad name" + Environment.NewLine, item.NameErrorString);
            Assert.True(item.HaveNameErrors && item.HaveValueErrors);
            // Each list addition raises two notifications, the Have flag first and then the error
            // string.
            Assert.Equal(new[] { "HaveNameErrors", "NameErrorString", "HaveValueErrors", "ValueErrorString" }, changed);
        }
        // The original still holds one name error, so the copies have lists of their own instead
        // of sharing it.
        Assert.Single(made.NameErrors);
    }
}
