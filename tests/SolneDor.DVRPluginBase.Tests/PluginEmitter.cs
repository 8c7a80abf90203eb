using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace SolneDor.PluginLoading.Tests
{
    /// <summary>
    /// Writes a tiny plug-in assembly to disk: one public class that implements a plug-in contract
    /// with empty members, so a loader can find it in a folder and create it.
    /// </summary>
    public static class PluginEmitter
    {
        public static string Emit(Type contract, string directory, string name)
        {
            Directory.CreateDirectory(directory);
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, directory);
            var type = assembly.DefineDynamicModule(name, name + ".dll").DefineType(name, TypeAttributes.Public | TypeAttributes.Class);
            type.AddInterfaceImplementation(contract);
            foreach (var method in contract.GetMethods())
            {
                var body = type.DefineMethod(method.Name,
                    MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                    method.ReturnType, method.GetParameters().Select(p => p.ParameterType).ToArray());
                var il = body.GetILGenerator();
                if (method.ReturnType != typeof(void))
                    il.Emit(OpCodes.Ldloc, il.DeclareLocal(method.ReturnType));
                il.Emit(OpCodes.Ret);
                type.DefineMethodOverride(body, method);
            }
            type.CreateType();
            assembly.Save(name + ".dll");
            return Path.Combine(directory, name + ".dll");
        }
    }
}
