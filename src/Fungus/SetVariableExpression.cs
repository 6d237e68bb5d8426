/*
 * Parses a text expression, calculates it against the GalveLia variable store and writes the
 * result into the variable named by a string, then continues the block.
 */
using UnityEngine;
using System;
using GalveLia;

namespace Fungus
{
    [CommandInfo("Variable",
                 "Set Variable Expr",
                 "Sets a global variable to a new value.")]
	[AddComponentMenu("")]
    public class SetVariableExpression : Command
    {
        public string variable;
        [Tooltip("String expression to calculate")]
        public string expression;

        public override void OnEnter()
        {
            DoSetOperation();
            // Continue runs after the assignment, so the commands that follow see the new value.
            Continue();
        }

        public override string GetSummary()
        {
            if (variable == string.Empty)
            {
                return "Error: Variable not selected";
            }

            return string.Format("{0} = {1}", variable, expression);
        }

        /// <summary>
        /// The target is a name in the GalveLia store rather than a Fungus Variable, so no Variable
        /// is reported as referenced.
        /// </summary>
        public override bool HasReference(Variable variable)
        {
			return false;
        }

        public override Color GetButtonColor() 
        {
            return new Color32(253, 253, 150, 255);
        }

        protected virtual void DoSetOperation()
        {
            if (variable == string.Empty)
            {
                return;
            }
			
			// The expression is parsed again on every run.
			var expr = GalveLia.Play.VariableCondition.Parse(expression);
			var val = expr.Calculate(GalveLia.VariablesManager.Instance);
			GalveLia.VariablesManager.Instance.SetValue(variable, val);
        }
    }
}
