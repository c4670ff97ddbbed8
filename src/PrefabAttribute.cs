/*
 * An inheritable class attribute carrying an optional name, empty when none is given, exposed
 * through the read-only Name property.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited=true)]
public class PrefabAttribute: Attribute {
    private string _name;
    
    public PrefabAttribute() {
        _name = string.Empty;
    }
    
    // This is a positional argument
    public PrefabAttribute(string name) {
        _name = name;
    }
    
    public string Name {
        get { return _name; }
    }
}
