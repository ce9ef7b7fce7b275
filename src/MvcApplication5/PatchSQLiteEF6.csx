// Post-build step, run by Mono's csharp shell with Mono.Cecil on bin/System.Data.SQLite.EF6.dll (path in $EF6_DLL).
// System.Data.SQLite.EF6 1.0.115.5 was built against the 1.0 core; on the 2.0.4 core it breaks twice:
// - it calls SQLiteConnection.ParseConnectionString(string, bool, bool), which now takes a fourth bool
//   (strict), so every model load throws MissingMethodException: pass false for it;
// - its INSERT reads back the new row "WHERE last_rows_affected() > 0", a function that only the old
//   native library defined: SQLite's own changes() gives the same count.
using Mono.Cecil;
using Mono.Cecil.Cil;

var module = ModuleDefinition.ReadModule(Environment.GetEnvironmentVariable("EF6_DLL"), new ReaderParameters { ReadWrite = true });
foreach (var method in module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody))
{
    var il = method.Body.GetILProcessor();
    foreach (var instruction in method.Body.Instructions.ToList())
    {
        if (instruction.Operand is MethodReference called && called.Name == "ParseConnectionString" && called.Parameters.Count == 3)
        {
            il.InsertBefore(instruction, il.Create(OpCodes.Ldc_I4_0));
            called.Parameters.Add(new ParameterDefinition(module.TypeSystem.Boolean));
        }
        else if (instruction.Operand is string sql && sql.Contains("last_rows_affected()"))
            instruction.Operand = sql.Replace("last_rows_affected()", "changes()");
    }
}
module.Write();
