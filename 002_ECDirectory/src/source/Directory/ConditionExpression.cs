/*
 * Turns one alert condition XML node into an immutable expression of attribute, operator, type and
 * value in a single pass over its child elements. The operator and type text is mapped to enum
 * members with Enum.Parse, while the two operands keep their inner XML text as it arrives.
 * Children with other names are skipped, and an element that is not present leaves its field null
 * or at the enum's zero value.
 */
using System;
using System.Xml;
using GARRETRA.EC.Utilities.WIPRestServices;

namespace GARRETRA.EC.Directory
{
    public class ConditionExpression
    {
        private readonly string attributeOperand;
        private readonly AlertConditionOperators expressionOperator;

        private readonly AlertConditionType expressionType;
        private readonly string valueOperand;

        internal ConditionExpression(XmlNode conditionExpressionXmlNode)
        {
            foreach (XmlNode node in conditionExpressionXmlNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "attribute":
                        attributeOperand = node.InnerXml;
                        break;
                    case "operator":
                        // Enum.Parse here is case-sensitive and accepts a member name or numeric
                        // text; an unknown name throws ArgumentException, so one malformed
                        // operator fails the whole construction.
                        expressionOperator =
                            (AlertConditionOperators) Enum.Parse(typeof (AlertConditionOperators), node.InnerXml);
                        break;
                    case "type":
                        // Same parsing rules as the operator, so a type name with different casing
                        // also throws ArgumentException.
                        expressionType = (AlertConditionType) Enum.Parse(typeof (AlertConditionType), node.InnerXml);
                        break;
                    case "value":
                        valueOperand = node.InnerXml;
                        break;
                }
            }
        }

        #region Public properties

        /// <summary>
        ///     Returns the attribute operand.
        /// </summary>
        public string AttributeOperand
        {
            get { return attributeOperand; }
        }

        /// <summary>
        ///     Returns the operator for this expression.
        /// </summary>
        public AlertConditionOperators ExpressionOperator
        {
            get { return expressionOperator; }
        }

        /// <summary>
        ///     Returns the type for this expression.
        /// </summary>
        public AlertConditionType ExpressionType
        {
            get { return expressionType; }
        }

        /// <summary>
        ///     Returns the value operand.
        /// </summary>
        public string ValueOperand
        {
            get { return valueOperand; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("<ConditionExpression: ");
            sb.AppendFormat("attributeOperand={0}, expressionOperator={1}, ", attributeOperand, expressionOperator);
            // ValueOperand goes through the property, which returns the same field as
            // valueOperand.
            sb.AppendFormat("expressionType={0}, ValueOperand={1}>", expressionType, ValueOperand);

            return sb.ToString();
        }

        #endregion
    }
}
