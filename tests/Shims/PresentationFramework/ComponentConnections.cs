// Test-only shim: what WPF's XAML loader does with a window's compiled layout: each element that the layout names or
// hooks an event on is handed to the window's Connect (the code the XAML compiler writes), which keeps it in its
// field and adds its handlers. No BAML is read here, so each connection's element is made from the type that its case
// of Connect casts it to. A connection whose element no shim carries is passed over, and a window whose Connect names
// a control no shim carries (so that it can't run here) gets none.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Markup;

namespace System.Windows
{
    internal static class ComponentConnections
    {
        private static readonly Dictionary<short, OpCode> Codes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(field => (OpCode)field.GetValue(null)).GroupBy(code => code.Value).ToDictionary(codes => codes.Key, codes => codes.First());

        internal static void Connect(object component)
        {
            if (component is not IComponentConnector connector) return;
            MethodInfo connect = component.GetType().GetMethod(typeof(IComponentConnector).FullName + "." + nameof(IComponentConnector.Connect), BindingFlags.Instance | BindingFlags.NonPublic);
            byte[] il = connect?.GetMethodBody()?.GetILAsByteArray();
            if (il == null) return;
            foreach (var (id, token) in Connections(il))
            {
                object element;
                try
                {
                    Type type = connect.Module.ResolveType(token);
                    element = type.IsInstanceOfType(component) ? component
                        : !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
                }
                catch (Exception e) when (e is TypeLoadException || e is IO.FileNotFoundException || e is TargetInvocationException) { continue; }
                if (element == null) continue;
                try { connector.Connect(id, element); }
                catch (InvalidCastException) { }
                catch (Exception e) when (e is TypeLoadException || e is MissingMemberException || e is IO.FileNotFoundException) { return; }
            }
        }

        /// <summary>The connection IDs of Connect's switch, each with the type its case first casts the element to.</summary>
        private static IEnumerable<(int Id, int Token)> Connections(byte[] il)
        {
            int[] cases = null;
            int constant = 0, first = 0;
            var casts = new List<(int Offset, int Token)>();
            for (int i = 0; i < il.Length;)
            {
                int offset = i;
                short value = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                i += il[i] == 0xFE ? 2 : 1;
                OpCode code = Codes[value];
                if (value >= 0x15 && value <= 0x1E) constant = value - 0x16; // ldc.i4.m1 to ldc.i4.8
                else if (code == OpCodes.Ldc_I4_S) constant = (sbyte)il[i];
                else if (code == OpCodes.Ldc_I4) constant = BitConverter.ToInt32(il, i);
                else if (code == OpCodes.Sub && cases == null) first = constant; // switch (connectionId - first)
                switch (code.OperandType)
                {
                    case OperandType.InlineSwitch:
                        int count = BitConverter.ToInt32(il, i), start = i + 4 + 4 * count;
                        cases ??= Enumerable.Range(0, count).Select(k => start + BitConverter.ToInt32(il, i + 4 + 4 * k)).ToArray();
                        i = start;
                        break;
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8: case OperandType.InlineR: i += 8; break;
                    default:
                        if (code == OpCodes.Castclass) casts.Add((offset, BitConverter.ToInt32(il, i)));
                        i += 4;
                        break;
                }
            }
            if (cases == null) yield break;
            for (int k = 0; k < cases.Length; k++)
            {
                var cast = casts.FirstOrDefault(c => c.Offset >= cases[k]);
                if (cast.Token != 0) yield return (first + k, cast.Token);
            }
        }
    }
}
