/*
 * Keeps a list of vertical event lines on the chart and rebuilds it from group events. ClearEvents
 * takes the previous lines off PlotModel and empties the list. AddEvents then groups events by a
 * 24-hour RoundDownAndCenter key and adds one dark-green line per group with a combined label. The
 * derived cow-event chart reuses the same list and ClearEvents, so both kinds of lines are
 * replaced together.
 */
using BradaRio.Models;
using BradaRio.Utilities;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.ChartModels
{
    public class BaseChartModelWithGroupEvents : BaseChartModel
    {
        /// <summary>
        /// Holds the event lines added by the last AddEvents call so ClearEvents knows which
        /// annotations to take off the plot; shared with subclasses.
        /// </summary>
        protected readonly List<LineAnnotation> EventAnnotations = new List<LineAnnotation>();

        /// <summary>
        /// clears the LineAnnotations for events from the PlotModel.
        /// </summary>
        public void ClearEvents()
        {
            // Removing from the plot must come before Clear, otherwise the lines would stay drawn
            // with no reference left to remove them.
            EventAnnotations.ForEach(annotation => PlotModel.Annotations.Remove(annotation));
            EventAnnotations.Clear();
        }

        /// <summary>
        /// adds LineAnnotations for Events to the PlotModel.
        /// </summary>
        /// <param name="groupEventData">List of GroupEventModels</param>
        public void AddEvents(List<GroupEventModel> groupEventData = null)
        {
            // Empty after Clear; a null argument still clears old lines but adds none.
            var dataBase = new List<(DateTime Date, string Text)> { (default, string.Empty) };
            dataBase.Clear();

            ClearEvents();

            if (groupEventData != null)
            {
                dataBase.AddRange(groupEventData.Select(model =>
                                (
                                    Date: model.Date.ToLocalTimeWrapper(),
                                    Text: model.Event
                                )
                            )
                );
            }

            dataBase
              .GroupBy(model => model.Date.RoundDownAndCenter(TimeSpan.FromHours(24)))
              .ToList()
              .ForEach(models =>
              {
                  var text = string.Empty;
                  models.ToList().ForEach(model =>
                  {
                      // The label starts with the first event's short date, then the texts joined
                      // by ", ", e.g. "date - Feeding, Moving".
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


                  EventAnnotations.Add(new LineAnnotation
                  {
                      Type = LineAnnotationType.Vertical,
                      TextRotation = 180,
                      Color = OxyColors.DarkGreen,
                      X = DateTimeAxis.ToDouble(models.Key),
                      Text = text
                  });
              });

            // Adds only the new, not yet attached lines to PlotModel.
            EventAnnotations.Where(annotation => annotation.PlotModel == null).ToList().ForEach(annotation => { PlotModel.Annotations.Add(annotation); });
        }
    }
}
