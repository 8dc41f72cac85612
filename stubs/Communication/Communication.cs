// Plain stand-in for the host launcher's communication package (a host program): keeps modules and their
// parameters; RefreshOutputFile writes them as JSON beside the data folder (CommunicationOutput.json).
// The host's settings come the other way: when the handler becomes active, CommunicationInput.json beside
// the data folder, when it exists, sets the scene's UI objects that it names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolviraDevelopment.Communication;
using UnityEngine;
using UnityEngine.UI;

public class CommunicationManagerHandler : MonoBehaviour
{
    public List<CommunicationModule> CommunicationModules { get; } = new List<CommunicationModule>();

    public static string OutputFile => Path.Combine(Application.dataPath, "..", "CommunicationOutput.json");
    public static string InputFile => Path.Combine(Application.dataPath, "..", "CommunicationInput.json");

    /// <summary>
    /// From a UI object's name to its value: a Toggle's isOn, a Dropdown's value, or the text of the Text on
    /// it or under it.
    /// </summary>
    private void Awake()
    {
        if (!File.Exists(InputFile))
            return;
        foreach (JProperty setting in JObject.Parse(File.ReadAllText(InputFile)).Properties())
        {
            // Each scene takes the settings of its own objects.
            GameObject target = Engine.Objects.FirstOrDefault(o => o.name == setting.Name);
            if (target == null)
                continue;
            if (target.GetComponent<Toggle>() is Toggle toggle)
                toggle.isOn = (bool)setting.Value;
            else if (target.GetComponent<Dropdown>() is Dropdown dropdown)
                dropdown.value = (int)setting.Value;
            else if (target.GetComponentInChildren<Text>() is Text text)
                text.text = (string)setting.Value;
        }
    }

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
