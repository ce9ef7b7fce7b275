// Post-build step on $EF6_DLL (System.Data.SQLite.EF6 1.0.115.5) for the 2.0.4 core: pass the fourth bool
// that ParseConnectionString gained, and use changes() for last_rows_affected(), which libsqlite3 lacks.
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
