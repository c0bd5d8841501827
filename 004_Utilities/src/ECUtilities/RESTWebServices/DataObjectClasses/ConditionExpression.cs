/*
 * Reads one alert condition from an XML element: an attribute operand, an operator, a condition
 * type and a value operand. The constructor maps each descendant by local name into a field. The
 * properties and ToString only read those fields afterwards.
 */
#region Using directives

using System;
using System.Text;
using System.Xml.Linq;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class ConditionExpression
	{
		#region Private Data Members

		private string attributeOperand;
		private AlertConditionOperators expressionOperator;
		private AlertConditionType expressionType;
		private string valueOperand;

		#endregion Private Data Members

		#region Constructor

		internal ConditionExpression(XElement conditionExpressionXmlElement)
		{
			foreach (XElement xmlElement in conditionExpressionXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "attribute":
						// The operands are kept exactly as FirstNode.ToString() returns them, with
						// no Util.UnescapeXML step, so any XML escapes in the text remain. The
						// element must hold text.
						attributeOperand = xmlElement.FirstNode.ToString();
						break;
					case "operator":
						// Enum.Parse with ignoreCase false needs the exact member name or a
						// numeric string and throws ArgumentException for anything else. If the
						// element is absent, the field keeps the enum value zero.
						expressionOperator = (AlertConditionOperators)Enum.Parse(typeof(AlertConditionOperators),
						                                                         xmlElement.FirstNode.ToString(), false);
						break;
					case "type":
						expressionType = (AlertConditionType)Enum.Parse(typeof(AlertConditionType),
						                                                xmlElement.FirstNode.ToString(), false);
						break;
					case "value":
						valueOperand = xmlElement.FirstNode.ToString();
						break;
				}
			}
		}

		#endregion Constructor

		#region Public Properties

		public string AttributeOperand
		{
			get { return attributeOperand; }
		}
		public AlertConditionOperators ExpressionOperator
		{
			get { return expressionOperator; }
		}
		public AlertConditionType ExpressionType
		{
			get { return expressionType; }
		}
		public string ValueOperand
		{
			get { return valueOperand; }
		}

		#endregion Public Properties

		#region Overridden Methods

		public override string ToString()
		{
			StringBuilder description = new StringBuilder("<ConditionExpression: ");
			description.AppendFormat("attributeOperand={0}, expressionOperator={1}, ",
			                         attributeOperand, expressionOperator);
			description.AppendFormat("expressionType={0}, ValueOperand={1}>",
			                         expressionType, ValueOperand);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
