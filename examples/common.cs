/*
 * Small runnable tour of the library; the project reference and property directives let it run as
 * a single file. It prints every feature flag's state and turns a line of code into an expression
 * and back. It also reads nested JSON values with throwing and Try getters, compares two file
 * paths, and runs a file-name cleanup and a URL check.
 */
#:project ../Evvivio.Common/Evvivio.Common.csproj
#:property PublishAot=false
// Evvivio.Common: feature flags from appsettings.json beside the program, code/expression conversion,
// JSON look-ups, paths and string checks.
using Evvivio.Common;
using Evvivio.Common.FeatureFlags;
using Evvivio.Common.Helpers;
using Evvivio.Common.JsonServices;
using VALVINOR.Extensions;

foreach (var feature in Enum.GetValues<Features>())
    Console.WriteLine($"{feature}: {RpaFeatureManager.IsEnabled(feature)}");

var expression = CodeEditorHelper.TranslateCodeToExpression("say \"hi\"");
Console.WriteLine($"expression: {expression}, back to code: {CodeEditorHelper.TranslateExpressionToCode(expression)}");

using var json = new JsonObject("""{"user": {"name": "Ann", "age": 41}}""");
// TryGetInt32 writes the number into age, which is printed beside the success flag; city is absent
// from the JSON.
Console.WriteLine($"user.name: {json["user"]["name"].GetString()}, user.age read: {json["user"]["age"].TryGetInt32(out var age)} ({age}), user.city read: {json["user"]["city"].TryGetString(out _)}");

FilePath path = "reports/june.txt";
Console.WriteLine($"path: {path}, equals REPORTS/june.txt: {path == new FilePath("REPORTS/june.txt")}");
Console.WriteLine($"file name from \"a/b:c\": {"a/b:c".ReplaceInvalidFileNameChars('_')}, https://host.example is a master url: {"https://host.example".IsValidMasterUrl()}");
