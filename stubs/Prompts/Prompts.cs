// Stands in for com.garretra.prompts, the prompt framework library (prompt definitions, groups and prompt values of
// stored processes and parameters): the members the scripting layer calls, holding definitions and values in memory.
using System;
using System.Collections.Generic;
using com.garretra.prompts.definitions;
using com.garretra.prompts.groups;

namespace com.garretra.prompts.definitions
{
    /// <summary>One prompt: its name and default value.</summary>
    public class PromptDefinition
    {
        private readonly string m_Name;
        private readonly object m_DefaultValue;

        public PromptDefinition(string name, object defaultValue)
        {
            m_Name = name;
            m_DefaultValue = defaultValue;
        }

        public string getName()
        {
            return m_Name;
        }

        public object getDefaultValue()
        {
            return m_DefaultValue;
        }
    }
}

namespace com.garretra.prompts.groups
{
    /// <summary>A named group of prompts and subgroups.</summary>
    public class PromptGroup
    {
        private readonly string m_Name;
        private readonly List<PromptDefinition> m_Definitions = new List<PromptDefinition>();
        private readonly List<PromptGroup> m_Groups = new List<PromptGroup>();

        public PromptGroup(string name)
        {
            m_Name = name;
        }

        public string getName()
        {
            return m_Name;
        }

        public void addPromptDefinition(PromptDefinition definition)
        {
            m_Definitions.Add(definition);
        }

        public void addPromptGroup(PromptGroup group)
        {
            m_Groups.Add(group);
        }

        public IList<PromptDefinition> getPromptDefinitions()
        {
            return m_Definitions.AsReadOnly();
        }

        public IList<PromptGroup> getPromptGroups()
        {
            return m_Groups.AsReadOnly();
        }

        /// <summary>The prompt of that name in this group, or in its subgroups too when deep.</summary>
        public PromptDefinition getPromptDefinition(string name, bool deep)
        {
            foreach (PromptDefinition definition in m_Definitions)
            {
                if (definition.getName() == name)
                {
                    return definition;
                }
            }
            if (deep)
            {
                foreach (PromptGroup group in m_Groups)
                {
                    PromptDefinition found = group.getPromptDefinition(name, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}

namespace com.garretra.prompts
{
    /// <summary>The values given to the prompts of a group.</summary>
    public interface PromptValuesInterface
    {
        object getPromptGroup();
        object getPromptDefinition(string name, bool deep);
        void setPromptValue(object definition, object value);
        object getPromptValue(object definition);
    }

    /// <summary>Values of the prompts of one group; a prompt with no value given has its default.</summary>
    public class PromptValues : PromptValuesInterface
    {
        private readonly PromptGroup m_Group;
        private readonly Dictionary<PromptDefinition, object> m_Values = new Dictionary<PromptDefinition, object>();

        public PromptValues(PromptGroup group)
        {
            m_Group = group;
        }

        public object getPromptGroup()
        {
            return m_Group;
        }

        public object getPromptDefinition(string name, bool deep)
        {
            return m_Group.getPromptDefinition(name, deep);
        }

        public void setPromptValue(object definition, object value)
        {
            var prompt = definition as PromptDefinition;
            if (prompt == null)
            {
                throw new ArgumentException("Not a prompt of this group.", "definition");
            }
            m_Values[prompt] = value;
        }

        public object getPromptValue(object definition)
        {
            var prompt = (PromptDefinition)definition;
            object value;
            return m_Values.TryGetValue(prompt, out value) ? value : prompt.getDefaultValue();
        }
    }
}
