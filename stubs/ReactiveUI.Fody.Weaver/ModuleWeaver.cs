// In-solution Fody weaver standing in for ReactiveUI.Fody's (not served on NuGet here): the setter
// of each [Reactive] auto-property of an IReactiveObject becomes
// this.RaiseAndSetIfChanged(ref backingField, value, "Name"). Other classes are left alone.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    /// <summary>
    /// Only [Reactive] setters are rewritten in this stub; ReactiveUI.Fody's own weaver also
    /// rewrites the getters of [ObservableAsProperty] properties to read from a generated helper
    /// field, which here is left to ToPropertyEx filling the backing field at run time.
    /// </summary>
    public override void Execute()
    {
        var raiseAndSet = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions").Methods
            .Single(m => m.Name == "RaiseAndSetIfChanged"));
        foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
        {
            foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
            {
                var field = type.Fields.SingleOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                if (field == null || property.SetMethod == null || property.SetMethod.IsStatic)
                {
                    WriteWarning($"[Reactive] {type.FullName}.{property.Name} is not an instance auto-property with a setter; left as it is");
                    continue;
                }
                var self = type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : (TypeReference)type;
                var call = new GenericInstanceMethod(raiseAndSet);
                call.GenericArguments.Add(self);
                call.GenericArguments.Add(property.PropertyType);
                var setter = property.SetMethod;
                setter.Body.Instructions.Clear();
                setter.Body.ExceptionHandlers.Clear();
                setter.DebugInformation.SequencePoints.Clear();
                var il = setter.Body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, new FieldReference(field.Name, field.FieldType, self));
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, call);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
            }
        }
    }

    static bool IsReactiveObject(TypeDefinition type)
    {
        for (; type != null; type = type.BaseType?.Resolve())
        {
            if (type.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject"))
            {
                return true;
            }
        }
        return false;
    }
}
