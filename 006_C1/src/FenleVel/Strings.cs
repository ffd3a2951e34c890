/*
 * Holds the program's message and caption texts as static string properties, grouped into nested
 * static classes whose names match the area that raises each message. Every string property getter
 * makes one call to StringsManager.GetString and passes two things: the MethodBase of the running
 * get accessor, taken from MethodInfo.GetCurrentMethod(), and an English text. Many of those texts
 * are composite format strings with numbered placeholders that the caller fills in. Nothing is
 * cached here, so every read calls GetString again. A static ResourceManager slot and a UICulture
 * property sit beside the texts, but no string getter reads either of them.
 */
namespace C1.FenleVel
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using C1.FenleVel.Localization;

    /// <summary>
    /// Static, so texts are reached as Strings.Group.Name without an instance. Each nested class is
    /// its own declaring type, and that type is part of the MethodBase every getter hands to
    /// GetString, so moving a property between nested classes changes what GetString receives.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Backing store for ResourceManager. As a static reference field it starts as null and
        /// keeps whatever was last assigned for the life of the application domain. All threads
        /// share it, and no locking is done.
        /// </summary>
        private static ResourceManager s_ResourceManager;

		/// <summary>
		/// Plain pass-through to s_ResourceManager with no validation. Assigning null is accepted,
		/// and a later read then returns null; two writes in a row simply leave the second value.
		/// </summary>
		public static ResourceManager ResourceManager
        {
            get { return s_ResourceManager; }
            set { s_ResourceManager = value; }
        }
        /// <summary>
        /// Reads CultureInfo.CurrentCulture on each call instead of storing it, so the result
        /// follows the calling thread's culture at the moment of the call. If a thread changes its
        /// culture between two reads, the two reads return different objects.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return CultureInfo.CurrentCulture; }
        }

        /// <summary>
        /// EndUserLocalizeOptions only adds metadata to the property; the getter runs the same with
        /// or without it. Within this file it marks a subset of entries, mostly captions and dialog
        /// texts, while most error messages (starting with InvalidString and InvalidClass below) do
        /// not carry it.
        /// </summary>
        [EndUserLocalizeOptions]
		public static string Warning
		{
			// GetCurrentMethod returns the MethodBase of this get accessor, which the compiler
			// names get_Warning and declares on Strings. Renaming the property or moving it to
			// another class therefore changes the first argument GetString receives, while the
			// second argument is the literal English text.
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Warning"); }
		}

        [EndUserLocalizeOptions]
		public static string Question
		{
			// Same pattern as Warning: one argument-free caption with the attribute, read through
			// its own accessor, get_Question.
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Question"); }
		}
		
		[EndUserLocalizeOptions]
		public static string None
		{
			// "None" is a word of text here, not a null or empty value. It is looked up through
			// get_None like any other entry.
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "None"); }
		}

		/// <summary>
		/// Description is a named argument of the attribute. The same words, "Error message box
		/// caption", are also the text of StringsDescriptions.Error further down. The two are
		/// separate literals, so editing one does not change the other.
		/// </summary>
		[EndUserLocalizeOptions(Description="Error message box caption")]
		public static string Error
		{
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error"); }
		}

		public static string InvalidString
		{
			// Composite format with two slots: {0} for the input string and {1} for the target
			// type. For example, string.Format(Strings.InvalidString, "abc", "Int32") yields
			// "String [abc] does not represent an instance of type [Int32]."; the square brackets
			// are literal characters.
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"String [{0}] does not represent an instance of type [{1}]."); }
		}

		public static string InvalidClass
		{
			// {0} is the class being checked and {1} the required base. Filled with "MyObj" and
			// "RenderObject", it reads "[MyObj] should be derived from [RenderObject]."
			get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"[{0}] should be derived from [{1}]."); }
		}

		/// <summary>
		/// C1dExporter and C1dxExporter each declare a property named FormCaption. Because the
		/// declaring types differ, the two getters pass different MethodBase objects to GetString
		/// even though the property names match.
		/// </summary>
		public static class C1dExporter
		{
			public static string FormCaption
			{
				// Argument-free caption; the format name is written into the text itself instead
				// of being taken from a placeholder.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Save as C1D"); }
			}
		}

		public static class C1dxExporter
		{
			public static string FormCaption
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Save as C1DX"); }
			}
		}

		/// <summary>
		/// Classes nest two levels deep here and in most groups below. CyclicReference is declared
		/// on the inner Errors class, so that class, not RenderShapeFragment, is the declaring type
		/// of the MethodBase passed on.
		/// </summary>
		public static class RenderShapeFragment
		{
			public static class Errors
			{
				public static string CyclicReference
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cyclic reference detected when resolving shape of RenderShape object."); }
				}
			}
		}

		public static class TagListInputParams
		{
			public static string ValueNotSelected
			{
				// One slot, {0}, for the parameter that has no value; filled with "Region", it
				// reads "Not selected value for [Region]."
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Not selected value for [{0}]."); }
			}
		}

		public static class TagInputParams
		{
			public static string InvalidValueRange
			{
				// Three slots in order: the parameter name, the lower bound and the upper bound.
				// string.Format(text, "Age", 1, 99) gives "[Age] should be between [1] and [99]."
				// The range check itself happens wherever this text is used.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"[{0}] should be between [{1}] and [{2}]."); }
			}
		}

		/// <summary>
		/// Both section texts take a single argument. Only SectionNotFound wraps it in single
		/// quotes; SectionNotExists inserts it bare. So "Detail" gives "Section Detail does not
		/// exist." and "Section 'Detail' not found."
		/// </summary>
		public static class SectionCollection
		{
			public static class Errors
			{
				public static string SectionNotExists
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Section {0} does not exist."); }
				}
				public static string SectionNotFound
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Section '{0}' not found."); }
				}
			}
		}

		/// <summary>
		/// InvalidFieldIndex inserts the index bare ("Invalid field index: 7."), while
		/// FieldNotFound quotes the name ("Field 'Total' not found."). Each takes exactly one
		/// argument.
		/// </summary>
		public static class FieldCollection
		{
			public static class Errors
			{
				public static string InvalidFieldIndex
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid field index: {0}."); }
				}
				public static string FieldNotFound
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Field '{0}' not found."); }
				}
			}
		}

		public static class GroupCollection
		{
			public static class Errors
			{
				public static string GroupNotFound
				{
					// Same shape as FieldNotFound: one quoted name, as in "Group 'Region' not
					// found."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Group '{0}' not found."); }
				}
			}
		}

		public static class Layout
		{
			public static class Errors
			{
				/// <summary>
				/// No placeholder, so the rejected count is not shown to the user. The text itself
				/// states the rule that the column count must be at least 1.
				/// </summary>
				public static string InvalidColumnCount
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The number of columns must be >= 1."); }
				}				
			}
		}

		public static class TalleRenScript
		{
			public static string ErrorPos
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod()," (at line {0}, column {1})"); }
			}
			public static string NearErrorPos
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod()," (near '{0}' at line {1}, column {2})"); }
			}
			public static string UnbalancedParenthesis
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unbalanced parenthesis."); }
			}
			/// <summary>
			/// The argument-free parser texts that follow each state one kind of error in a single
			/// sentence ending with a period.
			/// </summary>
			public static string ExpressionExpected
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression expected."); }
			}
			public static string InvalidConstantDeclaration
			{
				// The expected shape is spelled out in the text as "<name> = <value>". The angle
				// brackets are literal characters, not placeholders, so string.Format leaves them
				// unchanged.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid constant declaration: expected <name> = <value>."); }
			}
			public static string SyntaxError
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Syntax Error."); }
			}
			public static string VariableNotInitialized
			{
				// {0} is the variable name, shown in single quotes, as in "Variable 'x' used
				// without being initialized." CannotAssignNewValueToConstant below uses the same
				// single-name pattern.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Variable '{0}' used without being initialized."); }
			}
			public static string CannotAssignNewValueToConstant
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cannot assign new value to constant '{0}'."); }
			}
			public static string UnexpectedEndOfExpression
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unexpected end of expression."); }
			}

			/// <summary>
			/// InvalidAssignment sits inside TalleRenScript, three levels below Strings. Its
			/// property lvalue is lower-case, and the accessor passed on is get_lvalue.
			/// </summary>
			public static class InvalidAssignment
			{
				public static string lvalue
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid assignment: 'lvalue' expected."); }
				}
				public static string Equal
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid assignment: '=' expected."); }
				}
			}
	
			/// <summary>
			/// Each property name matches the keyword or token quoted in its text: Then, EndIf,
			/// Wend, To and Next. For is the exception, since its text asks for an assignment after
			/// 'For'. None of these texts take arguments.
			/// </summary>
			public static class InvalidStatement
			{
				public static string Then
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: 'Then' expected."); }
				}
				public static string EndIf
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: 'EndIf' expected."); }
				}
				public static string Wend
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: 'Wend' expected."); }
				}
				public static string For
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: assignment expected after 'For'."); }
				}
				public static string To
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: 'To' expected."); }
				}
				public static string Next
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid statement: 'Next' expected."); }
				}
			}
		}

		/// <summary>
		/// This Error getter is declared on StringsDescriptions, not on Strings. So GetString
		/// receives a different MethodBase from Strings.Error, even though the property names match
		/// and this text repeats that property's attribute Description.
		/// </summary>
		public static class StringsDescriptions
		{
			public static string Error
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error message box caption"); }
			}
		}

		/// <summary>
		/// The three data-binding texts describe what is done after the problem: an invalid outline
		/// expression is used as the caption, and the other two report an invalid datasource type
		/// or a datasource expression that cannot be calculated.
		/// </summary>
		public static class C1DataBinding
		{
			public static class Errors
			{
				public static string InvalidOutlineExpression
				{
					// {0} is the outline expression. The text also says the expression itself was
					// used as the outline caption, so it describes a fallback that was taken.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] specified as outline expression is invalid, the expression was used as caption of outline."); }
				}
				public static string InvalidDataSource
				{
					// No placeholder. The accepted datasource types are listed by name inside the
					// text, so a change to those types would need this literal to be edited by
					// hand.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid datasource type, only IEnumerable, C1.FenleVel.DataBinding.DataSet or C1.FenleVel.DataBinding.Expression can be specified as datasource."); }
				}
				public static string InvalidDataSourceExpression
				{
					// In a regular C# string literal, \' is the same character as a plain
					// apostrophe. Texts written with \' and those written with ' (as in
					// DocumentPart below) therefore produce identical output.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t calcuate expression [{0}] specified as datasource."); }
				}
			}
		}

		/// <summary>
		/// TalleRenImporter texts: FailedLoadImageFrombase64Stream and GroupNotExists each take one
		/// bracketed argument (a node and a section), NoReportDefinitions takes none, and
		/// ReportNotFound takes the report name.
		/// </summary>
		public static class TalleRenImporter
		{
			public static string FailedLoadImageFrombase64Stream
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Failed to load image from base64 stream, node: [{0}]."); }
			}
			public static string GroupNotExists
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Group does not exist for section [{0}]."); }
			}
			public static string NoReportDefinitions
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"XML document has no report definitions."); }
			}
			public static string ReportNotFound
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Report with name [{0}] not found."); }
			}
		}

		public static class ScriptingOptions
		{
			public static class Errors
			{
				public static string InvalidLanguage
				{
					// Argument-free. The long sentence explains why the assignment is refused, so
					// the caller passes nothing in.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"TalleRen cannot be defined as the scripting language, this value is assigned automatically when a TalleRen template is imported into C1PrintDocument."); }
				}
			}
		}

		public static class DocumentPart
		{
			public static class Errors
			{
				public static string DataBindingNotAllowed
				{
					// Argument-free warning text. It states that the binding was ignored, which
					// marks it as a report about a step that was skipped, not as a reason to stop.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Objects within page header, page footer, watermark and overlay can't be data bound, defined data binding was ignored."); }
				}
			}
		}

		/// <summary>
		/// The Query texts use \r\n line breaks. GetFields puts its single argument on its own line
		/// after the colon; LoadXmlFile and DataTableNotExistsInXmlFile take two arguments each.
		/// </summary>
		public static class Query
		{
			public static class Errors
			{
				public static string GetFields
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Could not build list of fields, exception occurred when executing the query:\r\n{0}"); }
				}
				public static string LoadXmlFile
				{
					// Two slots on separate lines. string.Format(text, "data.xml", "Root element
					// is missing.") yields three lines: "Error loading DataSet from XML.", "XML
					// file: data.xml" and "Error: Root element is missing."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error loading DataSet from XML.\r\nXML file: {0}\r\nError: {1}"); }
				}
				public static string DataTableNotExistsInXmlFile
				{
					// {0} is the table name and {1} the file: "Table [Orders] is not defined in
					// file [data.xml]."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table [{0}] is not defined in file [{1}]."); }
				}
			}
		}

		public static class DataHandlerDataSetBase
		{
			public static class Errors
			{
				public static string InvalidExpression
				{
					// {0} is the field and {1} the expression. The text states that null was used
					// as the field's value, so it reports a substitution and not an abort.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value of field [{0}] cannot be calculated, expression [{1}] is invalid. The null was used as value of field."); }
				}
			}
		}

		public static class DataHandlerDataSet
		{
			public static class Errors
			{
				public static string FillDataTable
				{
					// Same three-line layout as Query.Errors.LoadXmlFile: a headline, then
					// "Command text: {0}", then "Error: {1}", split by \r\n.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error filling DataTable.\r\nCommand text: {0}\r\nError: {1}"); }
				}
			}
		}

		public static class DataHandlerDataSetSimple
		{
			public static class Errors
			{
				public static string DataSourceNotDefined
				{
					// Argument-free. ExecuteCommand below repeats the "Command text / Error"
					// two-slot layout used in DataHandlerDataSet.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"DataSource is not defined for DataSet."); }
				}
				public static string ExecuteCommand
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error executing DbCommand.\r\nCommand text: {0}\r\nError: {1}"); }
				}
			}
		}

		public static class DataSource
		{
			public static class Errors
			{
				public static string OpenConnection
				{
					// {0} receives the connection string and {1} the error text, each on its own
					// line. The connection string is inserted exactly as the caller supplies it.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error opening database connection.\r\nConnection string: {0}\r\nError: {1}"); }
				}
			}
		}

		public static class About
		{
			public static string AboutFmt
			{
				// One slot for the name shown after "About". Filled with "Viewer", it gives "About
				// Viewer".
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"About {0}"); }
			}
		}

		public static class PageLayout
		{
			public static class Errors
			{
				public static string ObjectAlreadyAddedToDocument
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object already added to the document."); }
				}
			}
		}

		public static class RenderText
		{
			public static class Errors
			{
				public static string InvalidText
				{
					// One slot for the text that holds the expression that cannot be calculated.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Text [{0}] contains expression value of which can't be calcualted."); }
				}
			}
		}

		public static class Aggregate
		{
			public static class Errors
			{
				public static string InvalidAggregateExpression
				{
					// {0} is the aggregate expression. Like the data-handler texts, it reports
					// that null was used as the expression's value.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] specified as aggregate expression is invalid, the null used as value of expression."); }
				}
			}
		}

		/// <summary>
		/// The four DataHandlerBase texts each take the expression as {0}. Three say null was used
		/// as the expression's value, while FilterExpressionReturnsNotBool says the filter was
		/// ignored instead.
		/// </summary>
		public static class DataHandlerBase
		{
			public static class Errors
			{
				public static string InvalidFilterExpression
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] specified as filter expression is invalid, the null used as value of expression."); }
				}
				public static string FilterExpressionReturnsNotBool
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] can\'t be used as filter expression because it returns not bool value, the filter was ignored."); }
				}
				public static string InvalidGroupingExpression
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] specified as grouping expression is invalid, the null used as value of expression."); }
				}
				public static string InvalidSortingExpression
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Expression [{0}] specified as sorting expression is invalid, the null used as value of expression."); }
				}
			}
		}

		public static class Script
		{
			public static class Errors
			{
				public static string InvalidExpression
				{
					// InvalidExpression wraps its one argument in square brackets, as in "Invalid
					// expression: [a+]."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid expression: [{0}]."); }
				}
				public static string InvalidExpression2
				{
					// Uses bare \r separators with no \n. The layout is the headline, then the
					// script {0}, an empty line, "Error:" and the error {1}, so each part starts
					// after a carriage return.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cannot calculate/execute script:\r{0}\r\rError:\r{1}"); }
				}
			}
		}

		/// <summary>
		/// Serializer texts report XML serialization problems. Many end with "XML stream position:"
		/// followed by \r\n and a slot, which puts the position description on its own line after
		/// the message.
		/// </summary>
		public static class Serializer
		{
			public static class Errors
			{
				public static string ContentPropertyInPart
				{
					// Three slots: member name, declaring type and, on the next line, the part. It
					// matches ContentProperty further down except that the last slot is a part
					// instead of a stream position.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] is serialized by content but it is null, Part:\r\n{2}"); }
				}
				public static string RelationshipCantBeResolved
				{
					// The text uses {1} before {0}, but the arguments are still passed in index
					// order. string.Format(text, "doc.xml", "rId3") gives "Target [rId3] of
					// relationship in [doc.xml] is not found."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Target [{1}] of relationship in [{0}] is not found."); }
				}
				public static string RelationshipWithoutTarget
				{
					// RelationshipWithoutTarget, RelationshipWithoutId and
					// RelationshipHasInvalidId each take the single location as {0} and name the
					// offending attribute in square brackets inside the fixed text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Relationship in [{0}] has no [Target] attribute."); }
				}
				public static string RelationshipWithoutId
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Relationship in [{0}] has no [Id] attribute."); }
				}
				public static string RelationshipHasInvalidId
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Relationship in [{0}] has invalid [Id] attribute."); }
				}
				public static string PartForRelationshipsNotFound
				{
					// {0} is the part and {1} the relationships: "Part [a.xml] for relationships
					// [b.rels] was not found."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Part [{0}] for relationships [{1}] was not found."); }
				}
				public static string PackageRelationshipsNotFound
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Package's relationships [{0}] was not found."); }
				}
				public static string PackageCanContainsOnlyOneRelationship
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Package can contain only one relationship."); }
				}
				public static string AliasAlreadyUsed
				{
					// AliasAlreadyUsed and TypeAlreadyAliased share the same two slots, alias then
					// type. They differ only in the closing clause, which says whether the alias
					// or the type was already registered.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Alias [{0}] cannot be used for type [{1}], alias is already used."); }
				}
				public static string TypeAlreadyAliased
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Alias [{0}] cannot be used for type [{1}], this type already has registered alias."); }
				}
				public static string ParentReference
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Type [{0}] has more than one field or property with C1ParentReferenceAttribute attribute."); }
				}
				public static string Constructor
				{
					// Argument-free, so the type that lacks a parameterless constructor is not
					// named by this text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Type has no parameterless constructor."); }
				}
				public static string InvalidContent
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid XML content, XML stream position:\r\n{0}"); }
				}
				public static string InadmissibleAttribute
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Inadmissible attribute [{0}] for property [{1}] of type [{2}]."); }
				}
				public static string TypeNameForAttribute
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] is an attribute, it can\'t has the TypeSerialization."); }
				}
				public static string TypeAttributeResolving
				{
					// {1} appears before {0} here as well: {0} is the stream position and {1} the
					// value of the type attribute. So string.Format(text, pos, "Foo") puts "Foo"
					// inside the first brackets and the position on the last line.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Element has a [type] attribute but its type can\'t be resolved, value of [type] attribute: [{1}], XML stream position:\r\n{0}"); }
				}
				public static string InvalidTypeAttribute
				{
					// Same argument order as TypeAttributeResolving: the position is {0} and is
					// printed last, on its own line after \r\n.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid type specified in [type] attribute, value of [type] attribute: [{1}], XML stream position:\r\n{0}"); }
				}
				public static string UnknownAttribute
				{
					// Three slots: the attribute name, the owning type and the stream position.
					// UnknownElement below has the same layout with "element" in place of
					// "attribute".
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown attribute [{0}] for type [{1}], XML stream position:\r\n{2}"); }
				}
				public static string UnknownElement
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown element [{0}] for type [{1}], XML stream position:\r\n{2}"); }
				}
				public static string DeserializeAttributeGetTypeConverter
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t get the TypeConverter during deserialize the attribute [{0}] of type [{1}], XML stream position:\r\n{1}"); }
				}
				public static string DeserializeAttributeInvokeTypeConverter
				{
					// Five slots in order: attribute, its value, type, stream position and
					// exception message. The last two each start on a new line through \r\n.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Exception during invoke TypeConverter attribute: [{0}], attribute\'s value: [{1}], type: [{2}], XML stream position:\r\n{3}\r\nException message: {4}"); }
				}
				public static string XmlPositionMask
				{
					// Three bracketed slots: line number, line position and local name. For
					// example, 12, 5 and "Style" give "LineNumber: [12], LinePosition: [5],
					// LocalName: [Style]".
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LineNumber: [{0}], LinePosition: [{1}], LocalName: [{2}]"); }
				}
				public static string DeserializeElementTextGetTypeConverter
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t get the TypeConverter during deserialize the text of element [{0}] of type [{1}], XML stream position:\r\n{1}"); }
				}
				public static string DeserializeElementTextInvokeTypeConverter
				{
					// Same five-slot layout as DeserializeAttributeInvokeTypeConverter, but opened
					// with "element:" for element text conversion.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Exception during invoke TypeConverter element: [{0}], attribute\'s value: [{1}], type: [{2}], XML stream position:\r\n{3}\r\nException message: {4}"); }
				}
				public static string ContentProperty
				{
					// Same as ContentPropertyInPart, except that the third slot is an XML stream
					// position instead of a part.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] is serialized by content but it is null, XML stream position:\r\n{2}"); }
				}
				public static string ReferenceAttributes
				{
					// The reference-attribute texts up to ReferenceValueType each take the member
					// as {0} and the type as {1}, and spell out the conflicting attribute names in
					// the fixed wording. ResolveReference takes only the reference as {0}.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] has both attributes C1ReferenceAttribute and C1ReferenceDestAttribute, it is an error."); }
				}
				public static string ReferenceDest
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] is serialized as attribute it can\'t has a C1ReferenceDestAttribute attribute."); }
				}
				public static string ReferenceInArray
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property or field [{0}] of type [{1}] is an array, it can\'t has the C1ReferenceAttribute attribute."); }
				}
				public static string ResolveReference
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unable to resolve reference [{0}]."); }
				}
				public static string ReferenceValueType
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Property of field [{0}] of type [{1}] is a value type it can\'t has the C1ReferenceAttribute and C1ReferenceDestAttribute attributes."); }
				}
				public static string CantCreateElementItsTypeUnknown
				{
					// Two slots: the element name and, on the next line, the stream position.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t create an element [{0}] its type is unknown, XML stream position:\r\n{1}"); }
				}
				public static string AttributeCantBeSerializedInDifferentPart
				{
					// Two slots, attribute and type, with no position line.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Attribute [{0}] of type [{1}] can't be serialized in different part."); }
				}
			}
		}

		/// <summary>
		/// PdfOptionsForm texts all carry the attribute and take no arguments. RestrictionsWarning
		/// ends with a question, so it reads as a yes/no prompt rather than an error statement.
		/// </summary>
		public static class PdfOptionsForm
		{
			[EndUserLocalizeOptions]
			public static string ErrorOwnerPwdMismatch
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Owner passwords you typed do not match."); }
			}
			[EndUserLocalizeOptions]
			public static string ErrorUserPwdMismatch
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"User passwords you typed do not match."); }
			}
            [EndUserLocalizeOptions]
            public static string RestrictionsWarning
            {
                get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "If owner password is not specified, any document restrictions will be ignored. Do you want to continue?"); }
            }
		}

		public static class OutputRangeForm
		{
            [EndUserLocalizeOptions]
            public static string InvalidPagesRange
			{
				// Argument-free. The rule that the first page must be less than or equal to the
				// last is stated in the text, not filled in from values.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The first page number must be less or equal than last."); }
			}
            [EndUserLocalizeOptions]
            public static string InvalidPagesList
            {
                get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "The list of pages is invalid."); }
            }
		}

		/// <summary>
		/// ExportToFile and Printing each take one slot, the target name, while ExportToStream is
		/// fixed. "report.pdf" gives "Export to report.pdf".
		/// </summary>
		public static class ProgressForm
		{
			[EndUserLocalizeOptions]
			public static string ExportToFile
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Export to {0}"); }
			}
			[EndUserLocalizeOptions]
			public static string ExportToStream
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Export to stream"); }
			}
			[EndUserLocalizeOptions]
			public static string Printing
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Printing to {0}"); }
			}
		}

		public static class Export
		{
			[EndUserLocalizeOptions]
			public static string SaveAsFmt
			{
				// SaveAsFmt takes one slot. A format name from this class fits it, so
				// string.Format(SaveAsFmt, PdfFormatName), with the texts shown here, reads "Save
				// as Adobe PDF".
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Save as {0}"); }
			}

            [EndUserLocalizeOptions]
            public static string DocxFormatName
            {
                // The format-name properties from here to XpsFormatName are fixed labels with no
                // placeholders. Each has its own accessor, so one label can change without
                // affecting the others.
                get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Open XML Word"); }
            }

            [EndUserLocalizeOptions]
            public static string XlsxFormatName
            {
                get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Open XML Excel"); }
            }

			[EndUserLocalizeOptions]
			public static string PdfFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Adobe PDF"); }
			}
			[EndUserLocalizeOptions]
			public static string HtmlFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"HTML"); }
			}
			[EndUserLocalizeOptions]
			public static string RtfFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Rich Text Format"); }
			}
			[EndUserLocalizeOptions]
			public static string EmfFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Enhanced metafile"); }
			}
			[EndUserLocalizeOptions]
			public static string BmpFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Bmp image"); }
			}
			[EndUserLocalizeOptions]
			public static string GifFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Gif image"); }
			}
			[EndUserLocalizeOptions]
			public static string JpegFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Jpeg image"); }
			}
			[EndUserLocalizeOptions]
			public static string PngFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Png image"); }
			}
			[EndUserLocalizeOptions]
			public static string TiffFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Tiff image"); }
			}
			[EndUserLocalizeOptions]
			public static string XlsFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Microsoft Excel"); }
			}
			[EndUserLocalizeOptions]
			public static string C1dFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"C1 Document"); }
			}
			[EndUserLocalizeOptions]
			public static string C1dxFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"C1 Open XML Document"); }
			}
			[EndUserLocalizeOptions]
			public static string XpsFormatName
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"XML Paper Specification"); }
			}
			
			/// <summary>
			/// ErrorUnknownDocType and ErrorUnsupportedImageFormat lack the attribute that the
			/// format labels above carry. Both begin with the "Export:" prefix in their text.
			/// </summary>
			public static string ErrorUnknownDocType
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Export: unknown document type."); }
			}

			public static string ErrorUnsupportedImageFormat
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Export: Unsupported image format."); }
			}
		}

		public static class DocumentLocation
		{
			[EndUserLocalizeOptions]
			public static string TableCol
			{
				// TableCol and TableRow take the column or row number as {0} and the page as {1},
				// as in "Row 4 of table on page 2".
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Column {0} of table on page {1}"); }
			}
			[EndUserLocalizeOptions]
			public static string TableRow
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Row {0} of table on page {1}"); }
			}
			[EndUserLocalizeOptions]
			public static string ParagraphObject
			{
				// ParagraphObject, Page and RenderObject share the English text "Page {0}" but are
				// three separate getters with distinct MethodBase values. Changing the text of one
				// does not change the other two.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page {0}"); }
			}
			[EndUserLocalizeOptions]
			public static string Page
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page {0}"); }
			}
			[EndUserLocalizeOptions]
			public static string TableCell
			{
				// Three slots: row-or-column pair then page, for example 3, 5 and 2 give "Cell
				// (3:5) of table on page 2". The colon between the first two values is literal.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cell ({0}:{1}) of table on page {2}"); }
			}
			[EndUserLocalizeOptions]
			public static string RenderObject
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page {0}"); }
			}
		}

		public static class PageColumnDef
		{
			public static class Errors
			{
				public static string InvalidWidth
				{
					// Both column texts are argument-free. Width accepts auto or absolute units,
					// while spacing accepts absolute units only.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The column's width should be specified as auto or in absolute units."); }
				}
				public static string InvalidSpacing
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The column's spacing should be specified in absolute units."); }
				}
			}
		}

		public static class C1PageSettings
		{
			public static class Errors
			{
				public static string InvalidPaperKind
				{
					// {0} is the paper kind code as a number, as in "Invalid PaperKind with code
					// 999."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid PaperKind with code {0}."); }
				}
				public static string InvalidUnits
				{
					// {0} is the property name and {1} the value as specified. The text names
					// hundredths of an inch as the unit the value could not be converted to.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can't build PageSettings object from C1PageSettings, the [{0}] property specified as [{1}] and can't be converted in hundredths of an inch."); }
				}
				public static string InvalidSize
				{
					// One slot for the size as specified. The text requires absolute units.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Size in C1PageSettings can't be specified as [{0}], it should be specified in absolute units."); }
				}
			}
		}

		public static class RenderC1Printable
		{
			public static class Errors
			{
				public static string NoIC1Printable
				{
					// Argument-free, so the object that lacks IC1Printable is not named by this
					// text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object does not implement IC1Printable interface."); }
				}
			}
		}

		public static class ImageExporter
		{
			[EndUserLocalizeOptions]
			public static string FormText
			{
				// Same English text as Export.SaveAsFmt, "Save as {0}", but a separate getter
				// declared on ImageExporter, so each can be changed on its own.
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Save as {0}"); }
			}

			public static class Errors
			{
				public static string OnlyOnePageCanBeExportedInStream
				{
					// Both ImageExporter error texts are argument-free. The first states that
					// export to a stream is limited to one page.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"ImageExporter can only export one page to stream."); }
				}
				public static string UnknownImageFormat
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cannot find the ExportProvider, unknown image format."); }
				}
			}
		}

		public static class RenderTocItem
		{
			public static class Errors
			{
				public static string InvalidParent
				{
					// {0} is the rejected parent; the text says only RenderToc may hold
					// RenderTocItem. RenderSection.InvalidChild and RenderToc.InvalidChild follow
					// the same one-slot pattern for children.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The [{0}] object can\'t be a parent for RenderTocItem. Only RenderToc can contains the RenderTocItem."); }
				}
			}
		}

		public static class RenderSection
		{
			public static class Errors
			{
				public static string InvalidChild
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object [{0}] cannot be a child of a RenderSection. Only RenderField objects can be children of a RenderSection."); }
				}
			}
		}

		public static class RenderToc
		{
			public static class Errors
			{
				public static string InvalidChild
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The [{0}] object can\'t be a child of RenderToc. Only RenderTocItem objects can be children for RenderToc."); }
				}
				public static string InvalidLineSpacing
				{
					// Property name is InvalidLineSpacing but the text names LevelSpacing. {0} is
					// the rejected value, which the text says is not absolute.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only absolute units can be specified as LevelSpacing, [{0}] can\'t be used."); }
				}
			}
		}

		public static class TabPosition
		{
			public static class Errors
			{
				public static string AutoPosition
				{
					// Argument-free; auto is refused as a tab position.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The tab position can\'t be specified as auto."); }
				}
			}
		}

		public static class RenderInputBase
		{
			public static class Errors
			{
				public static string SplittingNotSupported
				{
					// Argument-free; covers RenderInputBase and its descendants.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderInputBase object and its descendants do not support splitting."); }
				}
			}
		}

		/// <summary>
		/// Each EmbeddedFont text takes the font name as {0}. DuplicateFontNameWarning is worded as
		/// a warning about possible distortion, not as a refusal.
		/// </summary>
		public static class EmbeddedFont
		{
			public static class Errors
			{
				public static string UnknownFont
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The font [{0}] can not be embedded, it is no found."); }
				}
				public static string NotLoaded
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The FontFamily object for embedded font [{0}] can\'t be build because the font was added on this system."); }
				}
				public static string DuplicateFontNameWarning
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The font with name [{0}] already installed by another document so the document may be displayed with distortion"); }
				}
			}
		}

		public static class EmbeddedFontCollection
		{
			public static class Errors
			{
				public static string FontAlreadyExists
				{
					// Four slots: name, character set, bold, italic. string.Format formats Boolean
					// values as "True" or "False", so ("Arial", 0, true, false) gives "Font
					// [Arial, CharSet: 0, Bold: True, Italic: False] already exists in the
					// collection."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Font [{0}, CharSet: {1}, Bold: {2}, Italic: {3}] already exists in the collection."); }
				}
			}
		}

		public static class RenderShapeBase
		{
			public static class Errors
			{
				public static string InvalidTypeOfCoord
				{
					// Argument-free; the unsupported coordinate type is not named by this text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The coordinate of specified type is not supported."); }
				}
			}
		}

		public static class Dictionary
		{
			public static class Errors
			{
				public static string NameAlreadyExists
				{
					// {0} is the duplicate name. NamedCollection.NameAlreadyExists further down
					// has the same property name but a different declaring type and wording.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"DictionaryItem with name [{0}] already exists."); }
				}
			}
		}

		public static class DictionaryItem
		{
			public static class Errors
			{
				public static string NameCantBeNullOrEmpty
				{
					// Argument-free. Null and empty names are covered by one text; Tag.Errors.Name
					// below states the same rule for tags.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Name of DictionaryItem can\'t be null or empty."); }
				}
			}
		}

		public static class Page
		{
			public static class Errors
			{
				public static string PageIsNotResolved
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page is not resolved."); }
				}
			}
		}

		public static class Tag
		{
			public static class Errors
			{
				public static string Name
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Name of tag can\'t be null or empty."); }
				}
			}
		}

		public static class TagSys
		{
			public static class Errors
			{
				public static string NameCantBeChanged
				{
					// Both TagSys texts take the system tag's name as {0}; one is for renaming and
					// one for changing the value.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Name of system tag [{0}] can not be changed."); }
				}
				public static string ValueCantBeChanged
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value of system tag [{0}] can not be changed."); }
				}
			}
		}

		/// <summary>
		/// Of the OwnedCollection texts, only InvalidItemType takes arguments: {0} is the item's
		/// type and {1} the required base type.
		/// </summary>
		public static class OwnedCollection
		{
			public static class Errors
			{
				public static string ItemAlreadyHasOwner
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The added item already has the owner."); }
				}
				public static string ItemIsNotInCollection
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The object is not an item of collection."); }
				}
				public static string InvalidItemType
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Item of type [{0}] can\'t be added to the collection, item must be derived from [{1}]."); }
				}
				public static string ItemIsNotCloneable
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Item of OwnedCollection does not support ICloneable interface."); }
				}
			}
		}

		public static class C1DBrush
		{
			public static class Errors
			{
				public static string UnknownBrushType
				{
					// {0} is the brush type that was not recognised.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown type of brush: [{0}]."); }
				}
			}
		}

		public static class Style
		{
			public static class Errors
			{
				public static string Transparency
				{
					// Argument-free. The allowed range of 0 to 100 is written into the text, so
					// the rejected value is not shown.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Transparency shoule be between 0 and 100."); }
				}
				public static string InvalidExprValue
				{
					// Four slots: the value, a second item shown in parentheses right after it,
					// the Style property and that property's type. All four are needed in this
					// order for the sentence to read correctly.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value [{0}] ({1}) can\'t be assigned to Style property [{2}] of type [{3}]."); }
				}
				public static string OffsetNotAbs
				{
					// OffsetNotAbs, RadiusNotAbs, DistanceNotAbs and CharSpacingNotAbs each take
					// the rejected length as {0} and require absolute units. LineDef.WidthNotAbs
					// below repeats the pattern for line width.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Spacing or Padding defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string RadiusNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RadiusX or RadiusY defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string DistanceNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Shadow.Distance defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string CharSpacingNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"CharSpacing defined as [{0}] but it must be specified in absolute units."); }
				}
			}
		}

		public static class LineDef
		{
			public static class Errors
			{
				public static string WidthNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Width of LineDef object defined as [{0}] but it must be specified in absolute units."); }
				}
			}
		}

		/// <summary>
		/// OutputRange texts describe a page range. AllPages ("All") and NoPages ("Empty") are
		/// fixed words, and RangeOfPages takes first and last page, so 2 and 5 give "From 2 to 5".
		/// </summary>
		public static class OutputRange
		{
			[EndUserLocalizeOptions]
			public static string AllPages
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"All"); }
			}
			[EndUserLocalizeOptions]
			public static string RangeOfPages
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"From {0} to {1}"); }
			}
			[EndUserLocalizeOptions]
			public static string NoPages
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Empty"); }
			}
		}

		/// <summary>
		/// The four TableVectorGroup texts are argument-free and name which header or footer was
		/// already defined: page or column.
		/// </summary>
		public static class TableVectorGroup
		{
			public static class Errors
			{
				public static string PageHeaderDefinedAlready
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page header already defined."); }
				}
				public static string PageFooterDefinedAlready
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page footer already defined."); }
				}
				public static string ColumnHeaderDefinedAlready
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Column header already defined."); }
				}
				public static string ColumnFooterDefinedAlready
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Column footer already defined."); }
				}
			}
		}

		/// <summary>
		/// Most RenderTableFragment texts are argument-free warnings that describe a sizing
		/// conflict and the substitution made, such as treating fixed columns as auto. The later
		/// ones report tables with no visible columns or rows and size totals that do not match.
		/// </summary>
		public static class RenderTableFragment
		{
			public static class Errors
			{
				public static string FixedColumnsWithAutoWidth
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has autowidth and fixed columns, this situation can\'t be resolved, all fixed columns were processed as auto."); }
				}
				public static string NotAutoTableWidthWithAutoColumns
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has fixed width and auto columns, this situation can\'t be resolved, all auto columns were processed as fixed."); }
				}
				public static string FixedRowsWithAutoHeight
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has autoheight and fixed rows, this situation can\'t be resolved, all fixed rows were processed as auto."); }
				}
				public static string NotAutoTableHeightWithAutoRows
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has fixed height and auto rows, this situation can\'t be resolved, all auto rows were processed as fixed."); }
				}
				public static string FixedAndAutoRowsAndColumnsColumnsToFixed
				{
					// The longest sizing warning covers a table with both fixed and auto rows and
					// columns. It states that auto columns had SizingMode set to Auto because the
					// table has auto width.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table contains fixed and auto rows and fixed and auto columns, this situation can\'t be resolved so SizingMode of all auto columns was set to Auto (because table has auto width)."); }
				}
				public static string CyclicReferenceInTable
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Size of row or column of table depends on table size but this size specified as auto. Parent size used as width or height of table."); }
				}
				public static string HasNoVisibleColumns
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has no visible columns."); }
				}
				public static string HasNoVisibleRows
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Table has no visible rows."); }
				}
				public static string WidthOfTableNotEqualToTotalColumnWidth
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Width of table is not equal to the sum of the columns\' widths."); }
				}
				public static string HeightOfTableNotEqualToTotalRowHeight
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Height of table is not equal to the sum of the rows\' heights."); }
				}
			}
		}

		public static class TableVectorCollection
		{
			public static class Errors
			{
				public static string NumberAlreadyExists
				{
					// {0} is the duplicate number, as in "Object with number [3] already exists."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object with number [{0}] already exists."); }
				}
			}
		}

		public static class TableCell
		{
			public static class Errors
			{
				public static string SpanCols
				{
					// {0} is the rejected span. A value of 0 gives "Value [0] is incorrect for
					// RenderCell.SpanCols property it can't be less than 1.", and SpanRows reads
					// the same for rows.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value [{0}] is incorrect for RenderCell.SpanCols property it can\'t be less than 1."); }
				}
				public static string SpanRows
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value [{0}] is incorrect for RenderCell.SpanRows property it can\'t be less than 1."); }
				}
			}
		}

		public static class TableCellCollection
		{
			public static class Errors
			{
				public static string NumbersAlreadyExists
				{
					// Two slots for the cell's coordinates, separated by a literal " : ", so 2 and
					// 4 give "Cell with coordinates 2 : 4 already exists."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Cell with coordinates {0} : {1} already exists."); }
				}
			}
		}

		public static class RenderArea
		{
			public static class Errors
			{
				public static string CantResolveAutoDimension
				{
					// Argument-free. The text states that zero was used for a RenderArea dimension
					// given as auto that could not be resolved.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t resolve dimension of RenderArea which specified as \"auto\", zero value was used."); }
				}
				public static string OnlyChildCanBeHeader
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only a child object of the RenderArea can be specified as its header."); }
				}
			}
		}

		public static class StyleCollection
		{
			public static class Errors
			{
				public static string NoOwner
				{
					// Argument-free; raised when a StyleCollection has no owner.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"StyleCollection object has no owner."); }
				}
			}
		}

		/// <summary>
		/// LengthExpCompiler texts cover parsing and evaluating length expressions. Several take a
		/// token as {0} and its position as {1}; for example "*" and 7 give "Unknown operator [*],
		/// position [7]."
		/// </summary>
		public static class LengthExpCompiler
		{
			public static class Errors
			{
				public static string UnknownObjectInExpression
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown object in expression, object type: [{0}]."); }
				}
				public static string InvalidLength
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The length [{0}] can not be resolved."); }
				}
				public static string InvalidExpression
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid expression."); }
				}
				public static string ParameterWithoutFunction
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Parameter without function, position [{0}]."); }
				}
				public static string UnknownOperation
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown operator [{0}], position [{1}]."); }
				}
				public static string UnknownUnaryOperation
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown unary operator [{0}], position [{1}]."); }
				}
				public static string UnknownFunction
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unknown function [{0}], position [{1}]."); }
				}
				public static string InvalidBrackets
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid brackets."); }
				}
				public static string InvalidNumberOfOperationOperands
				{
					// Three slots: the operation, the operand count found and the count required.
					// "+", 1 and 2 give "Invalid number of operands for operation [+], available:
					// [1], must be: [2]."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid number of operands for operation [{0}], available: [{1}], must be: [{2}]."); }
				}
				public static string InvalidUnaryOperationOperandType
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid type of operand for operation: [{0}], operand: {1}({2})."); }
				}
				public static string InvalidOperationOperandType
				{
					// Five slots: the operation, then operand1's value in {1} with {2} in
					// parentheses, then operand2 the same way in {3} and {4}.
					// InvalidUnaryOperationOperandType above uses the first three slots of this
					// layout.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid type of operand for operation: [{0}], operand1: {1}({2}), operand2: {3}({4})."); }
				}
				public static string ErrorInFunction
				{
					// Two slots: the function name and the number of parameters it was called
					// with.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error during executing of function [{0}], count of parameters: [{1}]."); }
				}
				public static string InvalidIdent
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Value of identificator [{0}] can not be calculated."); }
				}
				public static string InvalidNumber
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Invalid number [{0}], position: [{1}]."); }
				}

			}
		}

		/// <summary>
		/// Most RenderFragment texts open with "Dimension [{0}] can not be resolved (reference:
		/// [{1}])." and then add the reason and any fallback used. For example, "Width" and
		/// "prev.right" fill the first two slots.
		/// </summary>
		public static class RenderFragment
		{
			public static class Errors
			{
				public static string ChildCoordOrSizeRequested
				{
					// One slot for the dimension requested. The text reports a possible cyclic
					// reference between objects.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Other object has initialized the resolving of \"child dimension\" of this object, possible cyclic reference. Requested dimension: [{0}]."); }
				}
				public static string DimensionCantBeAuto
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only X, Y, Width and Height of object can be specified as auto."); }
				}
				public static string DefaultDimension
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Reference [{0}] can not be resolved, default dimension can not be translated to real dimension."); }
				}
				public static string InvalidReference
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Invalid reference."); }
				}
				public static string CurrentColumnIsNull
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Current column is null, the current page was used."); }
				}
				public static string ColumnNoIsInvalid
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Column number is to big, the last column was used."); }
				}
				public static string PageNoIsInvalid
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Page number is invalid, the current page was used."); }
				}
				public static string PageIndexIsInvalid
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Page index is invalid, the current page was used."); }
				}
				public static string NameNotFound
				{
					// Adds a third slot for the object name that was not found, after the shared
					// dimension and reference slots.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Object with name [{2}] is not found."); }
				}
				public static string DimensionCantBeReferenced
				{
					// Four slots: dimension, reference, and then the dimension and object that may
					// not be referred to. Unlike its neighbours, the opening bracket after
					// "reference" is not closed in the text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference [{1}]. Object can not refers to dimension [{2}] of [{3}]."); }
				}
				public static string InvalidExpression
				{
					// {2} carries the details of the expression error after the shared dimension
					// and reference slots.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Invalid expression. Details: [{2}]"); }
				}
				public static string CyclicReference
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Cyclic reference detected."); }
				}
				public static string OffsetNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] can not be resolved (reference: [{1}]). Spacing, padding or border can be specified in absolute units only."); }
				}
			}
		}

		public static class PageAreaTitle
		{
			public static class Errors
			{
				public static string Height
				{
					// One slot for the rejected height. The text states that the default Unit.Auto
					// was used instead.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Height defined as [{0}] but it can be specified as auto or in absolute units only. Default Unit.Auto value was used."); }
				}
			}
		}

		public static class PageArea
		{
			public static class Errors
			{
				public static string ColumnSpacingNotAbs
				{
					// Two slots: the rejected spacing and the value used in its place. ColumnWidth
					// below takes only the rejected value and states that Unit.Auto was used.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Spacing of column defined as [{0}] but it can be specified in absolute units only. This value was ignored and [{1}] used."); }
				}
				public static string ColumnWidth
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Width of column defined as [{0}] but it can be specified as auto or in absolute units only. This value was ignored and Unit.Auto used."); }
				}
			}
		}

		public static class RenderRichText
		{
			public static class Errors
			{
				public static string AutoWidthIsNotSupported
				{
					// Argument-free; it states that AutoWidth is not supported for rich text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"MS RichEdit control doesn\'t give an ability to support AutoWidth."); }
				}
			}
		}

		public static class PageCollection
		{
			public static class Errors
			{
				public static string PageAlreadyExists
				{
					// Two slots for the page's logical coordinates, as in "Page with logical
					// coordinates (1, 2) already exists."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page with logical coordinates ({0}, {1}) already exists."); }
				}
			}
		}

		/// <summary>
		/// ResolvedInfo: the two page-area texts take no arguments, while DimensionNotResolved and
		/// UnsupportedDimension each take the dimension as {0}.
		/// </summary>
		public static class ResolvedInfo
		{
			public static class Errors
			{
				public static string LeftTopPageAreaNotResolved
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LeftTopPageArea not resolved."); }
				}
				public static string RightBottomPageAreaNotResolved
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RightBottomPageArea not resolved."); }
				}
				public static string DimensionNotResolved
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Dimension [{0}] is not resolved."); }
				}
				public static string UnsupportedDimension
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unsupported dimension: [{0}]."); }
				}
			}
		}

		public static class DocumentTitle
		{
			public static class Errors
			{
				public static string DoLayoutChange
				{
					// Argument-free. It says the layout change was ignored, so it reports a
					// skipped action in header, footer, watermark or overlay.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Page layout can not be changed within Page header, page footer, watermark or overlay, action was ignored."); }
				}
			}
		}

		/// <summary>
		/// DocumentBody texts about splitting each take the object being split as {0}. The rest,
		/// except NewInlineLineCanBeUsedOnlyInInlineFlow, which takes the current stacking, are
		/// argument-free.
		/// </summary>
		public static class DocumentBody
		{
			public static class Errors
			{
				public static string RenderObjectAlreadyResolved
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderObject already resolved."); }
				}
				public static string DataBindingWithInline
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The DataBinding can\'t be specified for RenderParagraph used in RenderInlineBegin(...), RenderInlineXXX(...) methods."); }
				}
				public static string GetChildAutoPos
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The auto position of object can not be calculated by the DocumentBody object."); }
				}
				public static string HeightOfPageChangedDuringSplittingHorz
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The height of page is changed during splitting of object [{0}] horizontally."); }
				}
				public static string ColumnsCountChangedDuringSplittingHorz
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The count of columns is changed during splitting of object [{0}] horizontally."); }
				}
				public static string WidthOfPageChangedDuringSplittingVertHorz
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The width of page is changed during splitting of object [{0}] vertically and horizontally."); }
				}
				public static string ColumnsCountChangedDuringSplittingVertHorz
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The count of columns is changed during splitting of object [{0}] vertically and horizontally."); }
				}
				public static string NewInlineLineCanBeUsedOnlyInInlineFlow
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Current stacking is [{0}] new line can be started only in inline flow."); }
				}
				public static string ReresolvingOfNonAutoHeightObject
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only objects with auto height can be reresolved (when page settings is changed on vertical splitting)."); }
				}
				/// <summary>
				/// RenderBlock and RenderDirect here share their names with properties in
				/// C1PrintDocument.Errors. The declaring types and texts differ, so each pair
				/// passes different MethodBase objects and can change on its own.
				/// </summary>
				public static string RenderBlock
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object can\'t be rendered with RenderBlock() method, its coordinares are non auto."); }
				}
				public static string RenderDirect
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(), "Coordinates of object can\'t be auto when RenderDirect() method is used."); }
				}
			}
		}

		/// <summary>
		/// The six ResolvedPage texts run in parallel: each takes the rejected length as {0} and
		/// requires absolute units for page width, height or one of the four margins.
		/// </summary>
		public static class ResolvedPage
		{
			public static class Errors
			{
				public static string PageWidthNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Width of page defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string PageHeightNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Height of page defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string LeftMarginNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Left margin of page defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string TopMarginNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Top margin of page defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string RightMarginNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Right margin of page defined as [{0}] but it must be specified in absolute units."); }
				}
				public static string BottomMarginNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Bottom margin of page defined as [{0}] but it must be specified in absolute units."); }
				}
			}
		}

		public static class Unit
		{
			public static class Errors
			{
				public static string ValueIsNotNumber
				{
					// One slot for the length that cannot be represented as a number. The other
					// Unit texts take none except CantBuildUnitFromType, which takes the type.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Length [{0}] can not be represented as number."); }
				}
				public static string CantBuildUnitFromNull
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unit structure can not be created from null."); }
				}
				public static string CantBuildUnitFromType
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unit structure can not be created from object of type [{0}]."); }
				}
				public static string UnitIsNotAbs
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unit is not absolute."); }
				}
				public static string CantConvertToPixels
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t convert value to pixels."); }
				}
				public static string CantConvertFromPixels
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t convert value from pixels."); }
				}
			}
		}

		public static class LengthBase
		{
			public static class Errors
			{
				public static string EmptyString
				{
					// EmptyString takes no arguments. The parse texts take the input as {0}, plus
					// the units for ParseLengthAbsUnsupportedUnits or the error for
					// ParseLengthExpInvalidString as {1}.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LengthBase can not be created from the empty string."); }
				}
				public static string ParseLengthAbsInvalidString
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LengthAbs can not be created from the [{0}]."); }
				}
				public static string ParseLengthAbsUnsupportedUnits
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LengthAbs can not be created from the [{0}], unsupported units [{1}]."); }
				}
				public static string ParseLengthRefInvalidString
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LengthRef can not be created from string: [{0}]."); }
				}
				public static string ParseLengthExpInvalidString
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"LengthExp can not be created from string: [{0}]. Error: [{1}]."); }
				}
			}
		}

		public static class Utils
		{
			public static class Errors
			{
				public static string DefaultToTwips
				{
					// DefaultToTwips and TwipsToDefault are argument-free mirror images. The other
					// Utils texts take the unit value that could not be handled as {0}.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"UnitTypeEnum.Default can not be converted to twips."); }
				}
				public static string TwipsToDefault
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Twips can not be converted to UnitTypeEnum.Default."); }
				}
				public static string UnsupportedUnits
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unsupported unit of measurement: [{0}]."); }
				}
				public static string UnitTypeEnumToGraphicsUnit
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"[{0}] cannot be converted to GraphicsUnit."); }
				}
				public static string GraphicsUnitToUnitTypeEnum
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"[{0}] cannot be converted to UnitTypeEnum."); }
				}
			}
		}

		/// <summary>
		/// C1PrintDocument has three parts: the attributed NoPrintersWarning, a nested Design class
		/// with two captions, and a large Errors class. Each nesting level changes the declaring
		/// type of the accessor passed to GetString.
		/// </summary>
		public static class C1PrintDocument
		{
			[EndUserLocalizeOptions]
			public static string NoPrintersWarning
			{
				get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"You have no printer installed which can be used for measuring the layout of document. The quality of document will be better if you install some laser printer, HP LaserJet 6P for example."); }
			}

			public static class Design
			{
				/// <summary>
				/// Both Design captions are argument-free and lack the attribute.
				/// </summary>
				public static string ViewersForDocumentCaption
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Viewers for this document"); }
				}
				public static string MoreViewersExist
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Note: more viewers are available..."); }
				}
			}

			public static class Errors
			{
				public static string DocumentNotInGeneratingState
				{
					// Argument-free. It names the Cancel and BusyState properties in its text, so
					// renaming those would need this literal edited by hand.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The C1PrintDocument.Cancel property can be set to true only when the document is generating. To determine the current state, use BusyState property."); }
				}
				public static string NoFont
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Font should be not null if Em, Ex or LineSpacing is used as unit of measurement."); }
				}
				public static string CantDetermineExportProvider
				{
					// {0} is the file extension for which no export provider could be chosen, as
					// in "Can't select export provider for extension [.abc]."
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Can\'t select export provider for extension [{0}]."); }
				}
				public static string DeserializeError1
				{
					// Uses a bare \r before {0}, so the load error starts on its own line after
					// "Could not load document:".
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Could not load document:\r{0}"); }
				}
				public static string DeserializeError2
				{
					// Three slots: the load error after a bare \r, then two version values placed
					// in parentheses later in the sentence.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Could not load document:\r{0}\r(c1d version: {1}). A newer version of C1.FenleVel.2 assembly is required ({2} or later). Please check VelteNor site (http://www.vendor.example) for updates."); }
				}
				public static string CreationGraphicsNotFound
				{
					// {0} is the dpi value for which no Graphics could be created.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Unable to create the Graphics for dpi - [{0}]."); }
				}
				public static string DocumentHasNoPages
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Document has no pages."); }
				}
				public static string DefaultCantBeDefaultUnit
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"UnitTypeEnum.Default can\'t be specified as DefaultUnit for C1PrintDocument"); }
				}
				public static string NonReflowableDocsNotAllowed
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"This action will produce a non-reflowable document; to enable such actions, set the AllowNonReflowableDocs property to true."); }
				}
				public static string SetErrorException
				{
					// Three slots on separate lines split by \r\n: code, description and object,
					// each inside square brackets.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Error document generating:\r\nCode: [{0}]\r\nDescription: [{1}]\r\nObject: [{2}]"); }
				}
				public static string ResolvedUnitTypeCanNotBeChanged
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"ResolvedUnitType property can not be changed during generating of the document."); }
				}
				public static string GenerationAlreadyStarted
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Document generation has been started already."); }
				}
				public static string GenerationIsNotStarted
				{
					// Argument-free. GenerationAlreadyStarted and GenerationIsNotStarted state
					// opposite conditions of the same StartDoc() sequence.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Document generation has not been started. You should begin the document\'s generation using StartDoc() method."); }
				}
				public static string PageLayoutNotSpecified
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"PageLayout is not specified."); }
				}
				public static string NewInlineLineCanBeUsedOnlyInInlineFlow
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"NewInlineFlow can be used only when stacking rules is inline flow."); }
				}
				public static string RenderBlock
				{
					// RenderBlock, RenderDirect and StartEndDocMode all say a method needs
					// generation through StartDoc() / EndDoc(). Only the first two name the method
					// in the text.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderBlock() method can be used only when document is generated with using of StartDoc() / EndDoc() methods."); }
				}
				public static string RenderDirect
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderDirect() method can be used only when document is generated with using of StartDoc() / EndDoc() methods."); }
				}
				public static string StartEndDocMode
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Method can be used only when document is generating with using StartDoc() / EndDoc() methods."); }
				}
				public static string TagPrefixString
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"String identifying the start or end of tag or can\'t be null or empty."); }
				}
				public static string TagEscapeString
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The tag escape string cannot be empty."); }
				}
				public static string CantReflow
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Document can\'t be regenerated."); }
				}
				public static string PrinterIsInvalid
				{
					// PrinterIsInvalid and PrinterCantBeUsedAsMeasurementDevice each take the
					// printer name as {0}.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"The printer [{0}] can not be used."); }
				}
				public static string PrinterCantBeUsedAsMeasurementDevice
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Printer [{0}] can not be used as measurement device."); }
				}
				public static string RenderBlockGraphicsBegin
				{
					// The two graphics-begin texts are argument-free. One reports block graphics
					// already open and the other direct graphics already open.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Block graphics is opened already."); }
				}
				public static string RenderDirectGraphicsBegin
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Direct graphics is opened already."); }
				}
				public static string RenderDirectLine
				{
					// Argument-free. RenderDirectLine allows only absolute coordinates, and
					// RenderDirectPolygon only absolute units.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only absolute coordinates can be used in the RenderDirectLine method."); }
				}
				public static string RenderDirectPolygon
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Only absolute units can be used in the RenderDirectPolygon method."); }
				}
			}
		}

		public static class RenderObject
		{
			public static class Errors
			{
				public static string InvalidCoordWithAuto
				{
					// {0} is the expression used as a coordinate, rejected because it contains
					// 'auto'. The other RenderObject texts are argument-free except
					// ObjectHasNoFragments, which names the object.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"[{0}] cannot be used as a coordinate of an object because it uses \'auto\' in the expression."); }
				}
				public static string CantBeKeepTogetherWithSelf
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"KeepTogether property cannot be set to the current object."); }
				}
				public static string KeepTogetherObjectsShouldHaveSameParent
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Object specified in KeepTogether property should has some parent as this object."); }
				}
				public static string InvalidParameterForCalcSize
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Width and Height parameters of CalcSize(...) method should be specified in absolute units or as auto."); }
				}
				public static string ObjectHasNoFragments
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderObject [{0}] has no fragments."); }
				}
				public static string AutoSizeWithNoDocument
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"To calculate the auto sizes of object add it to the document."); }
				}
				public static string AutoSizeWithGenerated
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Auto sizes can not be calculated for resolved object."); }
				}
				public static string DataBindingInCell
				{
					// States that the binding was ignored, so it describes a skipped step for
					// objects inside table cells.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Data binding defined for object in cell of table, this data binding was ignored."); }
				}
				public static string InvalidBarCodeNone
				{
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RenderBarCode.BarCodeType cannot be set to BarCodeType.None."); }
				}
			}
		}

		public static class NamedCollection
		{
			public static class Errors
			{
				public static string NameAlreadyExists
				{
					// {0} is the duplicate item name. It is a separate getter from
					// Dictionary.Errors.NameAlreadyExists despite the shared property name.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"Item with name [{0}] already exists."); }
				}
			}
		}

		public static class C1RichText
		{
			public static class Errors
			{
				public static string InvalidRtfText
				{
					// Argument-free; the invalid RTF text itself is not included in the message.
					get { return C1.FenleVel.Localization.StringsManager.GetString(MethodInfo.GetCurrentMethod(),"RTF text is not valid."); }
				}
			}
		}
	}
}
