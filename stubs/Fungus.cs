// Stand-in for the Fungus narrative engine. Its flowcharts are scene content and are not written
// here: no block of their own runs, a handler that a block would call runs inside that chart's
// executing block when the host calls it as the chart's Call Method, and a broadcast message is
// only printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    /// <summary>A flowchart variable; its text form is its value.</summary>
    public class Variable
    {
        public string Key;
        public string Value;
        public override string ToString() { return Value; }
    }

    public class Flowchart : MonoBehaviour
    {
        public List<Variable> Variables { get; set; } = new List<Variable>();

        /// <summary>Sets the variable of that key, or appends it.</summary>
        public void SetStringVariable(string key, string value)
        {
            Variable v = Variables.Find(x => x.Key == key);
            if (v == null) Variables.Add(new Variable { Key = key, Value = value });
            else v.Value = value;
        }

        /// <summary>True while the host calls a handler as this chart's Call Method.</summary>
        public bool Executing { get; set; }

        public bool HasExecutingBlocks() { return Executing; }

        public static void BroadcastFungusMessage(string messageName) { Console.WriteLine("Fungus message: " + messageName); }
    }

    /// <summary>A speaking character; it keeps the text it is given.</summary>
    public class Character : MonoBehaviour
    {
        private string standardText;
        public void SetStandardText(string standardText) { this.standardText = standardText; }
        public string GetStandardText() { return standardText; }
    }
}
