/*
 * Contract for a store of named string variables that can be listed, tested, read and written.
 */
using System.Xml.Serialization;

namespace PellaZo.Common
{
    public interface IVariableProvider
    {
        string[] AllNames { get; }
        bool Exists(string Name);
        string Get(string Name);
        void Set(string Name, string Value);
    }
}
