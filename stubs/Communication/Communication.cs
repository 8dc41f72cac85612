// Plain stand-in for the host launcher's communication package (a host program): keeps modules and their
// parameters; RefreshOutputFile writes them as JSON beside the data folder (CommunicationOutput.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SolviraDevelopment.Communication;
using UnityEngine;
using UnityEngine.UI;

public class CommunicationManagerHandler : MonoBehaviour
{
    public List<CommunicationModule> CommunicationModules { get; } = new List<CommunicationModule>();

    public static string OutputFile => Path.Combine(Application.dataPath, "..", "CommunicationOutput.json");

    public void AddCommunicationModule(CommunicationModule communicationModule) => CommunicationModules.Add(communicationModule);

    public void RefreshOutputFile()
    {
        var modules = CommunicationModules.Select(m => new
        {
            m.Name,
            Parameters = m.Parameters.Values.Select(p => new
            {
                p.Id, p.Name, p.Type, p.Visible, p.Suffix,
                Value = p.UIComponents.OfType<Text>().FirstOrDefault()?.text
            })
        });
        File.WriteAllText(OutputFile, JsonConvert.SerializeObject(modules, Formatting.Indented));
    }
}

namespace SolviraDevelopment.Communication
{
    public class DictionaryStringString : Dictionary<string, string> { }

    public class CommunicationModule
    {
        public string Name;
        public Dictionary<string, CommunicationParameter> Parameters = new Dictionary<string, CommunicationParameter>();

        public CommunicationModule(string name, List<CommunicationParameter> parameters)
        {
            Name = name;
            foreach (CommunicationParameter p in parameters ?? new List<CommunicationParameter>()) Parameters[p.Id] = p;
        }
    }

    public class CommunicationParameter
    {
        public enum ParameterStatusType { Constant, Variable }
        public enum ParameterUIComponentType { Toggle, Text, Slider, Dropdown }

        public string Id = Guid.NewGuid().ToString();
        public DictionaryStringString Name;
        public List<UnityEngine.Object> UIComponents;
        public bool Visible;
        public Parameters.AParameter.Type Type;
        public string Suffix;

        public CommunicationParameter(DictionaryStringString name, ParameterStatusType status, ParameterUIComponentType uiComponentType, string unit,
            List<string> values, string minValue, string maxValue, List<UnityEngine.Object> uiComponents, object defaultValue, bool visible,
            Parameters.AParameter.Type type, string prefix, string suffix, bool readOnly, int order)
        {
            Name = name;
            UIComponents = uiComponents;
            Visible = visible;
            Type = type;
            Suffix = suffix;
        }

        public override string ToString() => $"{string.Join("/", Name.Values)} ({Type}, visible: {Visible})";
    }

    public static class Parameters
    {
        public abstract class AParameter
        {
            public enum Type { PARAMETER, RESULTPARAMETER }
        }
    }
}
