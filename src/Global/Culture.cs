using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Notifications;

namespace Orchid.Common.Global
{
  /// <summary>
  /// Wraps a CultureInfo. Every Set method returns a new Culture built from a copy, so the Culture
  /// passed in is never modified and calls can be chained.
  /// </summary>
  public class Culture
  {
    #region Constructors

    internal Culture(CultureInfo wrappedType) => WrappedType = wrappedType;

    #endregion

    #region Properties

    /// <summary>
    ///   Gets the wrapped <see cref="CultureInfo"/> type.
    /// </summary>
    internal CultureInfo WrappedType { get; private set; }

    /// <summary>
    /// Gets the name of the culture.
    /// </summary>
    public string Name => WrappedType.Name;
    /// <summary>
    /// Gets the user display name for the current culture.
    /// </summary>
    public string DisplayName => WrappedType.DisplayName;
    #endregion

    #region Overrides

    public override string ToString()
    {
      return $"Culture : {Name}";
    }

    #endregion

    #region Internal

    /// <summary>
    /// Scans every loaded assembly on each access, so the result is not cached.
    /// </summary>
    internal static bool IsDynamoSandbox
    {
      get
      {
      return AppDomain.CurrentDomain.GetAssemblies().Any(x => x.FullName.Contains("DynamoSandbox"));
      }
    }
    /// <summary>
    /// Reads the culture from the host through reflection. This needs an assembly whose full name
    /// contains "OrchidRB," to be loaded. Without it, FirstOrDefault returns null and the next line
    /// throws NullReferenceException.
    /// </summary>
    internal static Culture GetRevitCulture
    {
      get
      {
        // Get the assembly of Orchid.AdeskApp
        Assembly adeskAppAssembly = AppDomain.CurrentDomain.GetAssemblies()
            .Where(x => x.FullName.Contains("OrchidRB,")).FirstOrDefault();

        System.Type typeOfAdeskApp = adeskAppAssembly.GetType("Orchid.AdeskApp.Revit");
        // The property is matched by both name and return type Culture. If either differs,
        // GetProperty returns null.
        System.Reflection.PropertyInfo cultureProperty = typeOfAdeskApp.GetProperty("Culture", typeof(Culture));
        Culture culture = (Culture)cultureProperty.GetValue(cultureProperty, null);

        return culture;
      }
    }

    /// <summary>
    /// Returns a writable CultureInfo that the Set methods can change. When culture is null, the
    /// ref parameter is also reassigned to the resolved default. This reassignment is not visible
    /// to callers of the Set methods, because their own culture parameter is passed on by value.
    /// </summary>
    internal static CultureInfo GetCultureInfo(ref Culture culture)
    {
      CultureInfo cultureInfo;

      if (culture == null)
      {
        // In the sandbox the thread's current culture is used. Otherwise the host's culture is
        // read through reflection.
        if (IsDynamoSandbox) { culture = Culture.Current; }
        else { culture = GetRevitCulture; }
        // Only the name is carried over. With useUserOverride false, the user's regional overrides
        // are ignored and the result starts from the culture's stock settings.
        cultureInfo = new CultureInfo(culture.Name, false);
      }
      else
      {
        // Clone is used instead of rebuilding from the name, so edits from earlier Set calls are
        // kept. It also yields a writable copy when the source is read-only, such as the instance
        // from Invariant or ByName. Setting a property on a read-only instance throws
        // InvalidOperationException.
        cultureInfo = (CultureInfo)culture.WrappedType.Clone();

      }
      return cultureInfo;
    }

    #endregion

    #region SetCultures

    /// <summary>
    /// Returns the user and global application's culture settings.
    /// </summary>
    public static Culture Current => new Culture(CultureInfo.CurrentCulture);
    /// <summary>
    /// Returns the culture-independent (invariant) culture.
    /// </summary>
    public static Culture Invariant => new Culture(CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns all <see cref="CultureTypes.AllCultures"/> available culture by their names.
    /// </summary>
    /// <returns>All available cultures as <see cref="List{Culture}"/></returns>
    /// <search>
    /// culture system all
    /// </search>
    [NodeCategory("Query")]
    public static List<Culture> All()
    {
      // The invariant culture has an empty name. It is left out of this list and is reached
      // through Invariant instead.
      var cultureInfo = CultureInfo.GetCultures(CultureTypes.AllCultures)
        .Where(x => x.Name != string.Empty)
        .Select(x => new Culture(x)).ToList();
      return cultureInfo;
    }
    /// <summary>
    /// Retrieves all <see cref="CultureTypes.AllCultures"/> available culture by their names.
    /// </summary>
    /// <param name="name">name of the culture.</param>
    /// <returns name="Culture">Map of cultures.</returns>
    /// <search>
    /// culture system all
    /// </search>
    [NodeCategory("Query")]
    public static Culture ByName(string name)
    {
      try
      {
        // GetCultureInfo returns a cached, read-only instance. The Set methods can still edit it
        // because GetCultureInfo(ref) clones it first.
        return new Culture(CultureInfo.GetCultureInfo(name));
      }
      catch (Exception)
      {
        // Any failure, including a null name or an unknown name, is turned into a plain Exception
        // with the InvalidType message. The original exception is not kept.
        throw new Exception(OrchidBase.InvalidType);
      }
    }
    /// <summary>
    /// Creates an editable copy of a culture.
    /// </summary>
    /// <param name="culture">Base culture to copy.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture edit settings math operators
    /// </search>
    [NodeCategory("Create")]
    public static Culture Edit(Culture culture)
    {
      // Rebuilds the culture from its name only, so any customized separators, symbols or patterns
      // in the input are dropped. A null culture throws NullReferenceException.
      var newCulture = new CultureInfo(culture.Name, false);
      return new Culture(newCulture);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="digit">Number of decimal places. The default is <see cref="int"/> = 2.</param>
    /// <param name="decimal">Symbol to seperate decimal places. The default is <see langword="Null"/>.</param>
    /// <param name="group">Symbol to seperate the thousands. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings number
    /// </search>
    public static Culture SetNumber([DefaultArgument("null")] Culture culture, [DefaultArgument("2")] int digit, [DefaultArgument("null")] string @decimal, [DefaultArgument("null")] string group)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      // The value is skipped only when it would already be 2, so the result always equals digit.
      // For example, a culture with 3 digits called with the default 2 ends with 2.
      // NumberFormatInfo accepts 0 to 99; other values throw ArgumentOutOfRangeException.
      if (digit != 2 || cultureInfo.NumberFormat.NumberDecimalDigits != 2)
        cultureInfo.NumberFormat.NumberDecimalDigits = digit;
      // Null keeps the culture's existing value. An empty decimal separator throws
      // ArgumentException.
      if (@decimal != null)
        cultureInfo.NumberFormat.NumberDecimalSeparator = @decimal;
      if (group != null)
        cultureInfo.NumberFormat.NumberGroupSeparator = group;
      return new Culture(cultureInfo);
    }

    /// <summary>
    /// Sets a specific symbol on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="negative">Symbol that indicates a number is negative. The default is <see langword="Null"/>.</param>
    /// <param name="positiveInfinity">Symbol of infinity. The default is <see langword="Null"/>.</param>
    /// <param name="negativeInfinity">Symbol of negative infinity. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings number symbol
    /// </search>
    public static Culture SetNumberSymbol([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string negative, [DefaultArgument("null")] string positiveInfinity, [DefaultArgument("null")] string negativeInfinity)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (negative != null)
        cultureInfo.NumberFormat.NegativeSign = negative;
      if (positiveInfinity != null)
        cultureInfo.NumberFormat.PositiveInfinitySymbol = positiveInfinity;
      if (negativeInfinity != null)
        cultureInfo.NumberFormat.NegativeInfinitySymbol = negativeInfinity;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="digit">Number of decimal places. The default is <see cref="int"/> = 2.</param>
    /// <param name="decimal">Symbol to seperate decimal places. The default is <see langword="Null"/>.</param>
    /// <param name="group">Symbol to seperate the thousands. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings percentage
    /// </search>
    public static Culture SetPercentage([DefaultArgument("null")] Culture culture, [DefaultArgument("2")] int digit, [DefaultArgument("null")] string @decimal, [DefaultArgument("null")] string group)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      // Same rule as SetNumber: the percent digits always end up equal to digit, and the range is
      // 0 to 99.
      if (digit != 2 || cultureInfo.NumberFormat.PercentDecimalDigits != 2)
        cultureInfo.NumberFormat.PercentDecimalDigits = digit;
      if (@decimal != null)
        cultureInfo.NumberFormat.PercentDecimalSeparator = @decimal;
      if (group != null)
        cultureInfo.NumberFormat.PercentGroupSeparator = group;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific symbol on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="percent">Symbol of percentage. The default is <see langword="Null"/>.</param>
    /// <param name="permille">Symbol of permille. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings percentage symbol
    /// </search>
    public static Culture SetPercentageSymbol([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string percent, [DefaultArgument("null")] string permille)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (percent != null)
        cultureInfo.NumberFormat.PercentSymbol = percent;
      if (permille != null)
        cultureInfo.NumberFormat.PerMilleSymbol = permille;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="digit">Number of decimal places. The default is <see cref="int"/> = 2.</param>
    /// <param name="decimal">Symbol to seperate decimal places. The default is <see langword="Null"/>.</param>
    /// <param name="group">Symbol to seperate the thousands. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings currency
    /// </search>
    public static Culture SetCurrency([DefaultArgument("null")] Culture culture, [DefaultArgument("2")] int digit, [DefaultArgument("null")] string @decimal, [DefaultArgument("null")] string group)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      // Same rule as SetNumber: the currency digits always end up equal to digit, and the range is
      // 0 to 99.
      if (digit != 2 || cultureInfo.NumberFormat.CurrencyDecimalDigits != 2)
        cultureInfo.NumberFormat.CurrencyDecimalDigits = digit;
      if (@decimal != null)
        cultureInfo.NumberFormat.CurrencyDecimalSeparator = @decimal;
      if (group != null)
        cultureInfo.NumberFormat.CurrencyGroupSeparator = group;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific symbol on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="symbol">Symbol of a currency. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set settings currency symbol
    /// </search>
    public static Culture SetCurrencySymbol([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string symbol)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (symbol != null)
        cultureInfo.NumberFormat.CurrencySymbol = symbol;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="firstDay">First day of a week. The default is <see langword="Null"/>.</param>
    /// <param name="weekRule">Default week rule. The default is <see langword="Null"/>.</param>
    /// <param name="monthDay">Monthly date pattern. The default is <see langword="Null"/>.</param>
    /// <param name="yearMonth">Yearly-Monthly date pattern. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set calendar date time pattern
    /// </search>
    public static Culture SetCalendar([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string firstDay, [DefaultArgument("null")] string weekRule, [DefaultArgument("null")] string monthDay, [DefaultArgument("null")] string yearMonth)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (firstDay != null)
      {
        // Enum.Parse is case-sensitive here, so "Monday" works but "monday" throws
        // ArgumentException. Numeric text is also accepted. A number outside 0 to 6 then fails on
        // the assignment below.
        var firstDayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), firstDay);
        cultureInfo.DateTimeFormat.FirstDayOfWeek = firstDayOfWeek;
      }

      if (weekRule != null)
      {
        // Expects a CalendarWeekRule name such as FirstDay, FirstFullWeek or FirstFourDayWeek. The
        // same case-sensitive parsing rules apply.
        var calendarWeekRule = (CalendarWeekRule)Enum.Parse(typeof(CalendarWeekRule), weekRule);
        cultureInfo.DateTimeFormat.CalendarWeekRule = calendarWeekRule;
      }

      if (monthDay != null)
        cultureInfo.DateTimeFormat.MonthDayPattern = monthDay;
      if (yearMonth != null)
        cultureInfo.DateTimeFormat.YearMonthPattern = yearMonth;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="full">Date and time pattern. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set date time pattern
    /// </search>
    public static Culture SetDateTime([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string full)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (full != null)
        cultureInfo.DateTimeFormat.FullDateTimePattern = full;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="separator">Symbol to seperate dates. The default is <see langword="Null"/>.</param>
    /// <param name="short">Date format of a short date. The default is <see langword="Null"/>.</param>
    /// <param name="long">Date format of a long date. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set local time pattern
    /// </search>
    public static Culture SetDate([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string separator, [DefaultArgument("null")] string @short, [DefaultArgument("null")] string @long)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (separator != null)
        cultureInfo.DateTimeFormat.DateSeparator = separator;
      if (@short != null)
        cultureInfo.DateTimeFormat.ShortDatePattern = @short;
      if (@long != null)
        cultureInfo.DateTimeFormat.LongDatePattern = @long;
      return new Culture(cultureInfo);
    }
    /// <summary>
    /// Sets a specific value on a culture current settings.
    /// </summary>
    /// <param name="culture">Base culture to manipulate. The default is <see langword="null"/>.</param>
    /// <param name="separator">Symbol to seperate dates. The default is <see langword="Null"/>.</param>
    /// <param name="short">Date format of a short time. The default is <see langword="Null"/>.</param>
    /// <param name="long">Date format of a long time. The default is <see langword="Null"/>.</param>
    /// <returns name="Culture">A new support culture as <see cref="Culture"/>.</returns>
    /// <search>
    /// culture set local date pattern
    /// </search>
    public static Culture SetTime([DefaultArgument("null")] Culture culture, [DefaultArgument("null")] string separator, [DefaultArgument("null")] string @short, [DefaultArgument("null")] string @long)
    {
      var cultureInfo = GetCultureInfo(ref culture);
      if (separator != null)
        cultureInfo.DateTimeFormat.TimeSeparator = separator;
      if (@short != null)
        cultureInfo.DateTimeFormat.ShortTimePattern = @short;
      if (@long != null)
        cultureInfo.DateTimeFormat.LongTimePattern = @long;
      return new Culture(cultureInfo);
    }
    #endregion
  }
}
