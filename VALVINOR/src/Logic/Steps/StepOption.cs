/*
 * Immutable pair of an option name and its description, which may be null.
 */
namespace VALVINOR.Logic.Steps;

public record StepOption(string OptionName, string OptionDescription);
