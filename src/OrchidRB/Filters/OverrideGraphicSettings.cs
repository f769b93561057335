/*
 * Builds Revit view graphic-override settings from Dynamo inputs in three static steps:
 * projection, cut, and detail with halftone. Each step copies an optional incoming setting, or
 * starts from a blank one. It then applies only the arguments that differ from their defaults and
 * converts the result back to the Dynamo wrapper type. Each step returns a new setting that the
 * next can take as input, so calls such as Projection, then Cut, then Detail can be chained into
 * one combined override.
 */
using System;
using Orchid.Internals;
using DynamoServices;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Color = DSCore.Color;

#nullable disable
namespace Orchid.RevitProject.Filters;

public class OverrideGraphicSettings
{
  /// <summary>
  /// Private so the type is never instantiated; it only groups the static nodes.
  /// </summary>
  private OverrideGraphicSettings()
  {
  }

  public static Revit.Filter.OverrideGraphicSettings Projection(
    [DefaultArgument("null")] Revit.Filter.OverrideGraphicSettings setting,
    [DefaultArgument("null")] Revit.Elements.LinePatternElement linePattern,
    [DefaultArgument("null")] Color lineColor,
    [DefaultArgument("-1")] int lineWeight,
    [DefaultArgument("true")] bool visiblePatternForeground,
    [DefaultArgument("null")] Revit.Elements.FillPatternElement patternForeground,
    [DefaultArgument("null")] Color colorPatternForeground,
    [DefaultArgument("true")] bool visiblePatternBackground,
    [DefaultArgument("null")] Revit.Elements.FillPatternElement patternBackground,
    [DefaultArgument("null")] Color colorPatternBackground,
    int transparency = -1)
  {
    // Building on a copy rather than a blank setting keeps earlier overrides, such as a line
    // colour set by another node, while every change below lands on the new object.
    Autodesk.Revit.DB.OverrideGraphicSettings item = setting != null ? new Autodesk.Revit.DB.OverrideGraphicSettings(setting.ToRevitType()) : new Autodesk.Revit.DB.OverrideGraphicSettings();
    if (linePattern != null)
      item.SetProjectionLinePatternId(linePattern.InternalElement.Id);
    if (lineColor != null)
      item.SetProjectionLineColor(lineColor.ToRevitType());
    // -1 is the sentinel for leaving the value unchanged, so a weight of 5 is applied while -1
    // keeps whatever the copied setting held.
    if (lineWeight != -1)
      item.SetProjectionLineWeight(lineWeight);
    // Visibility is written only when false; passing true leaves the copied value as it is, so a
    // pattern hidden in the incoming setting stays hidden.
    if (!visiblePatternForeground)
      item.SetSurfaceForegroundPatternVisible(visiblePatternForeground);
    if (patternForeground != null)
      item.SetSurfaceForegroundPatternId(patternForeground.InternalElement.Id);
    if (colorPatternForeground != null)
      item.SetSurfaceForegroundPatternColor(colorPatternForeground.ToRevitType());
    if (!visiblePatternBackground)
      item.SetSurfaceBackgroundPatternVisible(visiblePatternBackground);
    if (patternBackground != null)
      item.SetSurfaceBackgroundPatternId(patternBackground.InternalElement.Id);
    if (colorPatternBackground != null)
      item.SetSurfaceBackgroundPatternColor(colorPatternBackground.ToRevitType());
    // Transparency uses the same -1 sentinel; any other value, for example 50, goes straight to
    // the surface transparency.
    if (transparency != -1)
      item.SetSurfaceTransparency(transparency);
    return item.ToDynamoType();
  }

  public static Revit.Filter.OverrideGraphicSettings Cut(
    [DefaultArgument("null")] Revit.Filter.OverrideGraphicSettings setting,
    [DefaultArgument("null")] Revit.Elements.LinePatternElement linePattern,
    [DefaultArgument("null")] Color lineColor,
    [DefaultArgument("-1")] int lineWeight,
    [DefaultArgument("true")] bool visiblePatternForeground,
    [DefaultArgument("null")] Revit.Elements.FillPatternElement patternForeground,
    [DefaultArgument("null")] Color colorPatternForeground,
    [DefaultArgument("true")] bool visiblePatternBackground,
    [DefaultArgument("null")] Revit.Elements.FillPatternElement patternBackground,
    [DefaultArgument("null")] Color colorPatternBackground)
  {
    // Mirrors Projection but writes the cut-plane line and pattern overrides instead, and takes no
    // transparency argument.
    Autodesk.Revit.DB.OverrideGraphicSettings item = setting != null ? new Autodesk.Revit.DB.OverrideGraphicSettings(setting.ToRevitType()) : new Autodesk.Revit.DB.OverrideGraphicSettings();
    if (linePattern != null)
      item.SetCutLinePatternId(linePattern.InternalElement.Id);
    if (lineColor != null)
      item.SetCutLineColor(lineColor.ToRevitType());
    if (lineWeight != -1)
      item.SetCutLineWeight(lineWeight);
    if (!visiblePatternForeground)
      item.SetCutForegroundPatternVisible(visiblePatternForeground);
    if (patternForeground != null)
      item.SetCutForegroundPatternId(patternForeground.InternalElement.Id);
    if (colorPatternForeground != null)
      item.SetCutForegroundPatternColor(colorPatternForeground.ToRevitType());
    if (!visiblePatternBackground)
      item.SetCutBackgroundPatternVisible(visiblePatternBackground);
    if (patternBackground != null)
      item.SetCutBackgroundPatternId(patternBackground.InternalElement.Id);
    if (colorPatternBackground != null)
      item.SetCutBackgroundPatternColor(colorPatternBackground.ToRevitType());
    return item.ToDynamoType();
  }

  public static Revit.Filter.OverrideGraphicSettings Detail(
    [DefaultArgument("null")] Revit.Filter.OverrideGraphicSettings setting,
    [DefaultArgument("false")] bool halftone,
    [DefaultArgumentAttribute("Enums.Revit(\"ViewDetailLevel.Undefined\")")] Enum detailLevel)
  {
    // Enums.Verify is called with ViewDetailLevel before detailLevel is cast to that enum below.
    Enums.Verify((Enum) detailLevel, typeof (ViewDetailLevel));
    Autodesk.Revit.DB.OverrideGraphicSettings item = setting != null ? new Autodesk.Revit.DB.OverrideGraphicSettings(setting.ToRevitType()) : new Autodesk.Revit.DB.OverrideGraphicSettings();
    // Undefined is the default, so the detail level is only set when a concrete level such as Fine
    // is passed.
    if ((ViewDetailLevel) detailLevel != ViewDetailLevel.Undefined)
      item.SetDetailLevel((ViewDetailLevel) detailLevel);
    // Like the pattern visibility flags, halftone is only ever switched on here; false keeps the
    // copied value.
    if (halftone)
      item.SetHalftone(halftone);
    return item.ToDynamoType();
  }
}
