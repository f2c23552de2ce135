/*
 * WPF validation rule for e-mail addresses. A value with a space fails with its own message;
 * otherwise it must match a case-insensitive pattern. The binding-aware overload also passes the
 * result and the resolved source property name to a data item that implements
 * IValidationRuleRecipient.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lornetec.CompareTool.Activation
{
	public class EmailRule : ValidationRule
	{
		private readonly Regex _regex;
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			return CheckValidity(value);
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo, BindingExpressionBase owner)
		{
			var validationResult = CheckValidity(value);
			// The cast throws if owner is not a BindingExpression.
			var bindingExpression = (BindingExpression)owner;
			var propertyName = bindingExpression.ResolvedSourcePropertyName;
			var item = bindingExpression.DataItem;
			if (item != null)
			{
				(item as IValidationRuleRecipient)?.OnValidationResult(validationResult, propertyName);
			}
			return validationResult;
		}

		private ValidationResult CheckValidity(object a)
		{
			try
			{
				// A null or non-string value throws here or in Contains. The catch then turns it
				// into the generic failure.
				var text = (string)a;
				if (text.Contains(" "))
				{
					return new ValidationResult(false, "Email address must not contain empty spaces");
				}
				if (_regex.IsMatch(text))
				{
					return new ValidationResult(true, null);
				}
			}
			catch
			{
				// ignored
			}
			return new ValidationResult(false, "Valid e-mail address should be set!");
		}

		public EmailRule()
		{
			_regex = new Regex(@"^[_a-z0-9-]+(\.[_a-z0-9-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,})$", RegexOptions.IgnoreCase);
		}
	}
}
