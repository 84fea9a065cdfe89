/*
 * Turns cow events and group events into vertical line annotations on the shared chart, and can
 * later move those lines from date positions onto a day-offset X axis. AddEvents first takes the
 * previous call's lines off the plot through ClearEvents. It then tags each event with a type code
 * (0 for a Calving name, 1 for any other cow event, 2 for a group event), merges both lists and
 * groups them by day key. Each group becomes one line, whose color comes from its type codes and
 * whose label joins its texts. ChangeEventsToDayOffsetXaXis rewrites the X values of lines already
 * in PlotModel in place.
 */
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Utilities;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.ChartModels
{
    public class BaseChartModelWithCowEvents : BaseChartModelWithGroupEvents
    {
        /// <summary>
        /// adds LineAnnotations for Events to the PlotModel.
        /// </summary>
        /// <param name="eventData">List of CowEventModels</param>
        /// <param name="groupEventData">List of GroupEventModels</param>
        public void AddEvents(List<CowEventModel> eventData = null, List<GroupEventModel> groupEventData = null)
        {
            // After Clear the list is empty, so it holds only the events mapped below; with both
            // arguments null no line is drawn.
            var dataBase = new List<(DateTime Date, int Type, string Text)> { (default, 1, string.Empty) };
            dataBase.Clear();

            // Removing earlier lines first keeps repeated calls from stacking duplicate lines.
            ClearEvents();
            if (eventData != null)
            {
                dataBase.AddRange(eventData.Select(model =>
                                (
                                    Date: model.Date,
                                    Type: model.Name == "Calving" ? 0 : 1,
                                    Text: model.Name.LookupDescriptionValue() +
                                          (!string.IsNullOrWhiteSpace(model.Remark) ? $": {model.Remark}" : "") +
                                          (model.Result.HasValue
                                          ? $" ({model.Result.ToString()})"
                                          : "")
                                )
                            )
                );
            }
            if (groupEventData != null)
            {
                dataBase.AddRange(groupEventData.Select(model =>
                                (
                                    Date: model.Date.ToLocalTimeWrapper(),
                                    Type: 2,
                                    Text: model.Event
                                )
                            )
                );
            }

            // Events whose dates give the same RoundDownAndCenter key for a 24-hour span share one
            // line, placed at that key rather than at any single event time.
            dataBase
              .GroupBy(model => model.Date.RoundDownAndCenter(TimeSpan.FromHours(24)))
              .ToList()
              .ForEach(models =>
              {
                  var text = string.Empty;
                  models.ToList().ForEach(model =>
                  {
                      // The first event of a group puts its own short date in front; later ones
                      // are joined with commas, e.g. a calving with a remark plus a group event
                      // give "date - <calving description>: remark, <group text>".
                      if (string.IsNullOrEmpty(text))
                      {
                          text += $"{model.Date.ToShortDateString()} - ";
                      }
                      else
                      {
                          text += ", ";
                      }
                      text += $"{model.Text}";
                  });


                  // Color precedence: any Calving in the group wins with RGB(70,0,255), else any
                  // group event gives dark green, else black; a day with one calving and one group
                  // event is drawn in the calving color.
                  EventAnnotations.Add(new LineAnnotation
                  {
                      Type = LineAnnotationType.Vertical,
                      TextRotation = 180,
                      Color =
                            models.Any(arg => arg.Type == 0)
                                ? OxyPlot.OxyColor.FromRgb(70, 0, 255)
                                : models.Any(arg => arg.Type == 2)
                                    ? OxyPlot.OxyColors.DarkGreen
                                    : OxyPlot.OxyColors.Black,
                      X = DateTimeAxis.ToDouble(models.Key),
                      Text = text
                  });
              });

            // Only annotations not yet attached to a plot are added, so one already in PlotModel
            // is not added a second time.
            EventAnnotations.Where(annotation => annotation.PlotModel == null).ToList().ForEach(annotation => { PlotModel.Annotations.Add(annotation); });
        }

        public void ChangeEventsToDayOffsetXaXis(DateTime referenceDate, int referenceOffset)
        {
            foreach (var annotation in PlotModel.Annotations)
            {
                if (annotation is LineAnnotation lineAnnotation)
                {
                    double startX = lineAnnotation.X;
                    // Values above 1000 are taken as DateTimeAxis dates; smaller values are left
                    // alone, so lines already at a day offset are not converted again. Every
                    // LineAnnotation in PlotModel is checked, not only event lines.
                    if (startX > 1000)
                    {
                        DateTime time = DateTimeAxis.ToDateTime(lineAnnotation.X);

                        // Only calendar days count, not time of day. Example: reference date the
                        // 10th and a line on the 7th give 3, so with referenceOffset 0 the line
                        // lands at X = -3; a line on the 12th gives -2 and lands at 2.
                        int startDayOffset = (referenceDate.Date - time.Date).Days;

                        lineAnnotation.X = referenceOffset - startDayOffset;
                    }
                }
            }
        }
    }
}
