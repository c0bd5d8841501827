/*
 * Exposes one project parameter and its constraints to COM scripting clients by reading through a
 * ParameterWrapper. ProjectParameter translates the wrapper's type into the scripting enum and
 * serves the name, prompt, description, default and current value. ProjectParameterConstraints is
 * created once per parameter. On every read it asks the owning parameter for its type, to choose
 * between integer and numeric limits. Unknown type codes raise ScriptingException instead of
 * falling back to a default.
 */
using System;
using System.Collections.Generic;
using GARRETRA;
using System.Runtime.InteropServices;
using GARRETRA.Shared.Parameters;

namespace GARRETRA.EG.Scripting
{
    [ComVisible(true), Guid("D447B3D9-B900-4904-A726-A32402C7A4AA"),
   ProgId(""), ClassInterface(ClassInterfaceType.None)]
    public class ProjectParameter : Element, ISASEGProjectParameter
    {
        private ParameterWrapper _projParam;
        private ProjectParameterConstraints _constraints;

        /// <summary>
        /// The base element is null: all data comes from the wrapper. The constraints wrapper is
        /// built once here from projParam.Constraints.
        /// </summary>
        public ProjectParameter(Object parent, ParameterWrapper projParam)
            : base(parent, null)
        {
            this.type = SASEGItemType.egProjectParameter;
            this._projParam = projParam;
            this._constraints = new ProjectParameterConstraints(this, projParam.Constraints);
        }

        /// <summary>
        /// Numeric maps to ProjectParmTypeFloat. Any unlisted value throws
        /// EG_E_UNKNOWNPARAMETERTYPE, with the value cast to int in the message.
        /// </summary>
        public ProjectParameterType Type
        {
            get
            {
                ProjectParameterType type;

                switch (_projParam.Type)
                {
                    case GARRETRA.Shared.Parameters.Types.Date:
                        type = ProjectParameterType.ProjectParmTypeDate;
                        break;
                    case GARRETRA.Shared.Parameters.Types.DateTime:
                        type = ProjectParameterType.ProjectParmTypeDateTime;
                        break;
                    case GARRETRA.Shared.Parameters.Types.Integer:
                        type = ProjectParameterType.ProjectParmTypeInteger;
                        break;
                    case GARRETRA.Shared.Parameters.Types.Numeric:
                        type = ProjectParameterType.ProjectParmTypeFloat;
                        break;
                    case GARRETRA.Shared.Parameters.Types.String:
                        type = ProjectParameterType.ProjectParmTypeString;
                        break;
                    case GARRETRA.Shared.Parameters.Types.Time:
                        type = ProjectParameterType.ProjectParmTypeTime;
                        break;
                    case GARRETRA.Shared.Parameters.Types.VariableName:
                        type = ProjectParameterType.ProjectParmTypeVariableName;
                        break;
                    default:
                        {
                            string s = String.Format(Application.GetErrorString("EG_E_UNKNOWNPARAMETERTYPE"), (int)(_projParam.Type));
                            throw new ScriptingException(SASEGReturnCodes.EG_E_UNKNOWNPARAMETERTYPE, s);
                        }
                }

                return type;
            }
        }
       
        public string DefaultValue
        {
            get
            {
                return _projParam.DefaultValue.ToString();
            }
        }
        public string Name
        {
            get
            {
                return _projParam.Name;
            }
        }
        /// <summary>
        /// Always false, whatever the wrapper holds.
        /// </summary>
        public bool Password
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The prompt text comes from the wrapper's Label.
        /// </summary>
        public string Prompt
        {
            get
            {
                return _projParam.Label;
            }
        }
        
        /// <summary>
        /// Reading a parameter whose value is null first copies the default into the wrapper, so
        /// the read changes state. The setter hands the string straight to the wrapper; nothing in
        /// this setter checks it against the constraints.
        /// </summary>
        public string Value
        {
            get
            {
                if (_projParam.Value == null)
                {
                    _projParam.Value = _projParam.DefaultValue;
                }
                return _projParam.GetValueAsString();
            }
            set
            {
                _projParam.Value = value;
            }
        }

        public bool Required
        {
            get
            {
                return _projParam.IsRequired;
            }
        }

        public string Description
        {
            get
            {
                return _projParam.Description;
            }
        }

        /// <summary>
        /// Always true, and the setter discards whatever is assigned.
        /// </summary>
        public bool PromptForValue
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
    

        public ISASEGProjectParameterConstraints Constraints
        {
            get
            {
                return _constraints;
            }
        }

    }

    [ComVisible(true), Guid("609B3E3A-B0E1-4C9B-8A34-1AF3C70F3738"),
    ClassInterface(ClassInterfaceType.None), ProgId("")]
    public class ProjectParameterConstraints : ISASEGProjectParameterConstraints
    {
        Constraints _constraints;
        ProjectParameter _parentParam;

        public ProjectParameterConstraints(ProjectParameter parentParam, Constraints constraints)
        {
            _parentParam = parentParam;
            _constraints = constraints;
        }

        /// <summary>
        /// Re-evaluates the parent's Type on each call. An unknown parameter type therefore makes
        /// Increment, RangeMin and RangeMax throw as well.
        /// </summary>
        private bool UseIntegerConstraints()
        {
            return (_parentParam.Type == ProjectParameterType.ProjectParmTypeInteger);
        }

        public bool HasList
        {
            get
            {
                return _constraints.HasList;
            }
        }
        /// <summary>
        /// Integer parameters report IntegerIncrement widened to double, so 5 becomes 5.0. Every
        /// other type, including Date or String, reports NumericIncrement.
        /// </summary>
        public double Increment
        {
            get
            {
                if (UseIntegerConstraints())
                {
                    return (double)(_constraints.IntegerIncrement);
                }
                else
                {
                    return _constraints.NumericIncrement;
                }
            }
        }

        /// <summary>
        /// Uses the same integer-or-numeric choice as Increment. An integer maximum of 100 is
        /// returned as 100.0.
        /// </summary>
        public double RangeMax
        {
            get
            {

                if (UseIntegerConstraints())
                {
                    return (double)(_constraints.IntegerRangeMax);
                }
                else
                {
                    return _constraints.NumericRangeMax;
                }
            }

        }
        public double RangeMin
        {
            get
            {
                if (UseIntegerConstraints())
                {
                    return (double)(_constraints.IntegerRangeMin);
                }
                else
                {
                    return _constraints.NumericRangeMin;
                }
            }
        }
        public bool MultiSelectList
        {
            get
            {
                return _constraints.MultiSelectList;
            }
        }
        /// <summary>
        /// Copies the pick list into a new object[] and returns it typed as object. It returns null
        /// both when the list is missing and when it is empty, so callers cannot tell those two
        /// cases apart.
        /// </summary>
        public object PickList
        {
            get
            {
                if (_constraints.PickList != null && _constraints.PickList.Count > 0)
                {
                    object[] list = new object[_constraints.PickList.Count];
                    _constraints.PickList.CopyTo(list);
                    object obj = list;
                    return obj;
                }
                else
                {
                    return null;
                }
            }
        }
        public string Separator
        {
            get
            {
                return _constraints.Seperator;
            }
        }
        public int StringLengthMax
        {
            get
            {
                return _constraints.StringLengthMax;
            }
        }
        public int StringLengthMin
        {
            get
            {
                return _constraints.StringLengthMin;
            }

        }
        /// <summary>
        /// Maps each constraint variable-name kind to its scripting counterpart. Any other value
        /// throws EG_E_UNKNOWNVARIABLENAMETYPE, with the value in the message.
        /// </summary>
        public VariableNameType VarType
        {
            get
            {
                VariableNameType type;

                switch (_constraints.VarType)
                {
                    case Constraints.VariableNameType.Character:
                        type = VariableNameType.VariableNameTypeCharacter;
                        break;
                    case Constraints.VariableNameType.Currency:
                        type = VariableNameType.VariableNameTypeCurrency;
                        break;
                    case Constraints.VariableNameType.Date:
                        type = VariableNameType.VariableNameTypeDate;
                        break;
                    case Constraints.VariableNameType.Georef:
                        type = VariableNameType.VariableNameTypeGeoref;
                        break;
                    case Constraints.VariableNameType.NotSet:
                        type = VariableNameType.VariableNameTypeNotSet;
                        break;
                    case Constraints.VariableNameType.Numeric:
                        type = VariableNameType.VariableNameTypeNumeric;
                        break;
                    case Constraints.VariableNameType.Time:
                        type = VariableNameType.VariableNameTypeTime;
                        break;
                    default:
                        {
                            string s = String.Format(Application.GetErrorString("EG_E_UNKNOWNVARIABLENAMETYPE"), _constraints.VarType);
                            throw new ScriptingException(SASEGReturnCodes.EG_E_UNKNOWNVARIABLENAMETYPE, s);
                        }
                }

                return type;
            }
        }
    }
}
