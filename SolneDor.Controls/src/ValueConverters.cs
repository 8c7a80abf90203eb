/*
 * Gathers one shared instance of each value converter the controls use, exposed as static get-only
 * properties so that bindings and code can reuse an existing converter instead of creating a new
 * one. Each property initializer runs once when the class is initialized, and every later read
 * returns that same object. Because a single instance serves every consumer, any state a converter
 * keeps is shared by all bindings that use it.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.Converters;
using SolneDor.ImageResources;

namespace SolneDor.Controls
{
	/// <summary>
	/// Being static, the class cannot be instantiated or subclassed, so these properties are the
	/// only way to reach the shared instances it creates.
	/// </summary>
	public static class ValueConverters
	{
		/// <summary>
		/// A get-only auto property with an initializer is assigned once during type initialization
		/// and has no setter, so no caller can swap in another converter at runtime.
		/// </summary>
		public static BooleanToTextConverter DefaultBooleanToTextConverter { get; } = new BooleanToTextConverter();

		public static InvertVisibilityConverter DefaultInvertVisibilityConverter { get; } = new InvertVisibilityConverter();

		public static BooleanToVisibilityConverter DefaultBooleanToVisibilityConverter { get; } = new BooleanToVisibilityConverter();

		public static BooleanToDevExpressSelectionModeConverter DefaultBooleanToDevExpressSelectionModeConverter { get; } = new BooleanToDevExpressSelectionModeConverter();

		public static BoolToHeightConverter DefaultBoolToHeightConverter { get; } = new BoolToHeightConverter();

		public static InvertBooleanToVisibilityConverter DefaultInvertBooleanToVisibilityConverter { get; } = new InvertBooleanToVisibilityConverter();

		public static BooleanToVisibilityUsingHiddenConverter DefaultBooleanToVisibilityUsingHiddenConverter { get; } = new BooleanToVisibilityUsingHiddenConverter();

		public static InvertBooleanConverter DefaultInvertBooleanConverter { get; } = new InvertBooleanConverter();

		/// <summary>
		/// The index converters for strings and commands are separate types and separate instances,
		/// so a binding must pick the one that matches its collection.
		/// </summary>
		public static StringCollectionIndexConverter DefaultStringCollectionIndexConverter { get; } = new StringCollectionIndexConverter();

		public static CommandCollectionIndexConverter DefaultCommandCollectionIndexConverter { get; } = new CommandCollectionIndexConverter();
		
		/// <summary>
		/// Static initializers run in the order written when the class is initialized, so if any
		/// converter constructor here throws, reading any property of this class fails with a
		/// TypeInitializationException.
		/// </summary>
		public static ImageIdentifierToImageSourceConverter DefaultImageIdentifierToImageSourceConverter { get; } = new ImageIdentifierToImageSourceConverter();

		public static MultiBooleanDisjunctionToBooleanConverter DefaultMultiBooleanDisjunctionToBooleanConverter { get; } = new MultiBooleanDisjunctionToBooleanConverter();
		
		public static LongToDateTimeConverter DefaultLongToDateTimeConverter { get; } = new LongToDateTimeConverter();

		public static EnumToBooleanConverter DefaultEnumToBooleanConverter { get; } = new EnumToBooleanConverter();

		public static EnumToVisibilityConverter DefaultEnumToVisibilityConverter { get; } = new EnumToVisibilityConverter();
		
		public static MultiBooleanToBooleanConverter DefaultMultiBooleanToBooleanConverter { get; } = new MultiBooleanToBooleanConverter();

		public static EnumToFriendlyNameConverter DefaultEnumToFriendlyNameConverter { get; } = new EnumToFriendlyNameConverter();

		public static MultiBooleanToVisibilityConverter DefaultMultiBooleanToVisibilityConverter { get; } = new MultiBooleanToVisibilityConverter();

		public static ColorToSolidBrushConverter DefaultColorToSolidBrushConverter { get; } = new ColorToSolidBrushConverter();

		/// <summary>
		/// The property name mirrors its type name, which lacks the Converter suffix the other
		/// entries use, so search for this exact name when referencing it.
		/// </summary>
		public static HexColorToSolidColorBrush DefaultHexColorToSolidColorBrush { get; } = new HexColorToSolidColorBrush();

		public static MultiBooleanConjunctionToVisibilityConverter DefaultMultiBooleanConjunctionToVisibilityConverter { get; } = new MultiBooleanConjunctionToVisibilityConverter();

		public static JogDialValueToSpeedConverter DefaultJogDialValueToSpeedConverter { get; } = new JogDialValueToSpeedConverter();

		public static IntToStringConverter DefaultIntToStringConverter { get; } = new IntToStringConverter();

		/// <summary>
		/// The property is named DefaultNullToVisibilityConverter, but the type it holds is
		/// NullVisibilityConverter, so a search by type name will not match the property name.
		/// </summary>
		public static NullVisibilityConverter DefaultNullToVisibilityConverter { get; } = new NullVisibilityConverter();

		public static DateTimeToVisibilityConverter DefaultDateTimeToVisibilityConverter { get; } = new DateTimeToVisibilityConverter();

		public static CombinedDateTimeToVisibilityConverter DefaultCombinedDateTimeToVisibilityConverter { get; } = new CombinedDateTimeToVisibilityConverter();

		public static RecordingStatusToTextConverter DefaultRecordingStatusToTextConverter { get; } = new RecordingStatusToTextConverter();

		public static RecordingStatusToBrushConverter DefaultRecordingStatusToBrushConverter { get; } = new RecordingStatusToBrushConverter();

		public static FieldOfViewToOpacityConverter DefaultFieldOfViewToOpacityConverter { get; } = new FieldOfViewToOpacityConverter();

		public static IntToColumnWidthConverter DefaultIntToColumnWidthConverter { get; } = new IntToColumnWidthConverter();

		public static ExportTagToVisibilityConverter DefaultExportTagToVisibilityConverter { get; } = new ExportTagToVisibilityConverter();

		public static ExportTagToBooleanConverter DefaultExportTagToBooleanConverter { get; } = new ExportTagToBooleanConverter();

		public static SplitMaximumSizeIsEnabledConverter DefaultSplitMaximumSizeIsEnabledConverter { get; } = new SplitMaximumSizeIsEnabledConverter();

		/// <summary>
		/// Further converters follow the same pattern: a type-named property prefixed with Default
		/// that holds one instance created here.
		/// </summary>
		public static AdditionConverter DefaultAdditionConverter { get; } = new AdditionConverter();
	}
}
