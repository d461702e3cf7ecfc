// Stand-in for the ReactiveUI.Fody weaver (not served by any registry): written from its callers.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody;

/// <summary>
/// Rewrites the setter of each [Reactive] auto-property to
/// <c>this.RaiseAndSetIfChanged(ref backingField, value, "Name")</c>.
/// </summary>
public sealed class ModuleWeaver : BaseModuleWeaver
{
    private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    public override bool ShouldCleanReference => false;

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
        yield return "netstandard";
        yield return "mscorlib";
    }

    /// <summary>
    /// Only [Reactive] setters are rewritten in this stub, unlike ReactiveUI.Fody, whose weaver
    /// also rewrites the getters of [ObservableAsProperty] properties so that they read from a
    /// helper it adds.
    /// </summary>
    public override void Execute()
    {
        var reactiveObject = FindTypeDefinition("ReactiveUI.IReactiveObject");
        var raiseAndSetIfChanged = ModuleDefinition.ImportReference(
            FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
                .Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));

        foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass))
        {
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName)))
            {
                if (!IsReactiveObject(type, reactiveObject))
                {
                    WriteError($"{type.FullName}.{property.Name}: [Reactive] needs a class that implements IReactiveObject.");
                    continue;
                }

                var field = type.Fields.FirstOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (property.SetMethod is null || field is null)
                {
                    WriteError($"{type.FullName}.{property.Name}: [Reactive] needs an auto-property with a setter.");
                    continue;
                }

                WeaveSetter(type, property, field, raiseAndSetIfChanged);
            }
        }
    }

    private void WeaveSetter(TypeDefinition type, PropertyDefinition property, FieldDefinition field, MethodReference raiseAndSetIfChanged)
    {
        TypeReference self = type.HasGenericParameters
            ? type.MakeGenericInstanceType(type.GenericParameters.ToArray())
            : type;
        var fieldReference = new FieldReference(field.Name, field.FieldType, self);

        var call = new GenericInstanceMethod(raiseAndSetIfChanged);
        call.GenericArguments.Add(self);
        call.GenericArguments.Add(property.PropertyType);

        var setter = property.SetMethod;
        setter.Body.Instructions.Clear();
        setter.Body.ExceptionHandlers.Clear();
        setter.Body.Variables.Clear();
        setter.DebugInformation.SequencePoints.Clear();

        var il = setter.Body.GetILProcessor();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldflda, fieldReference);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldstr, property.Name);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Pop);
        il.Emit(OpCodes.Ret);
    }

    private static bool IsReactiveObject(TypeDefinition? type, TypeDefinition reactiveObject)
    {
        for (; type is not null; type = type.BaseType?.Resolve())
        {
            if (type.Interfaces.Any(i => i.InterfaceType.FullName == reactiveObject.FullName))
            {
                return true;
            }
        }

        return false;
    }
}
