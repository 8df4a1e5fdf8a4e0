/*
 * Lets the user view and set static adaptation settings: expected-utility thresholds for ignore,
 * react and prevent, three meta thresholds, damping factors, signs and exponential flags for two
 * curves, and kv and kg. The constructor copies the statics into the controls through reloadVars.
 * Slider handlers write their thresholds back at once and keep ignore ≤ react ≤ prevent. Text and
 * check edits go through process, which stores the curve settings and redraws both curves. kv and
 * kg are stored only when the close button is pressed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using System.Windows.Markup;
using System.Collections.ObjectModel;

namespace PMisuseAn
{
    public partial class AdaptationMgtConfigWindow : Window
    {
        /// <summary>
        /// True only while reloadVars copies the stored values into the controls, so process can
        /// tell the calls caused by that copying from the user's own edits.
        /// </summary>
        private static bool isreload=false;
        public static double attributeValueDampingFactor;
        public static double attributeGenDampingFactor;
        /// <summary>
        /// kv and kg are read back from their text boxes only in close_b_Click.
        /// </summary>
        public static double kv;
        public static double kg;
        public static bool isPveAttributeValueCorrelation;
        public static bool isPveAttGenCorrelation;
        public static bool attributeValueExp;
        public static bool attGenExp;
        /// <summary>
        /// Thresholds are held as the slider value divided by 10, and the slider handlers keep
        /// ignore ≤ react ≤ prevent.
        /// </summary>
        public static double ignoreThreshExpectedUtility;
        public static double reactThreshExpectedUtility;
        public static double preventThreshExpectedUtility;
        public static double metaReactThreshExpectedUtility;
        public static double metaPreventThreshExpectedUtility;
        public static double metaTerminateThreshExpectedUtility;
        /// <summary>
        /// Sample points of the two curves, replaced by new 11-element arrays every time the curves
        /// are redrawn.
        /// </summary>
        public static double[] x_attGen;
        public static double[] y_attGen;
        public static double[] x_AttVal;
        public static double[] y_AttVal;
        /// <summary>
        /// Becomes true the first time the window is constructed, and nothing in this file resets
        /// it.
        /// </summary>
        public static bool isAdaptationConfigured = false;
        
        public AdaptationMgtConfigWindow()
        {
            InitializeComponent();
            // Fills the newly created controls from the current statics before the flag is set.
            reloadVars();
            isAdaptationConfigured = true;
        }
        private void reloadVars()
        {
            isreload = true;
            // reactRun1 shows the ignore threshold, and reactRun2 and reactRun3 show the react
            // threshold; process and the slider handlers repeat the same pattern.
            ignoreRun.Text = "" + ignoreThreshExpectedUtility;
            reactRun1.Text = "" + ignoreThreshExpectedUtility;
            reactRun2.Text = "" + reactThreshExpectedUtility;
            reactRun3.Text = "" + reactThreshExpectedUtility;
            preventRun.Text = "" + preventThreshExpectedUtility;
            preventRun1.Text = "" + preventThreshExpectedUtility;
            metaReactRun.Text = "" + metaReactThreshExpectedUtility;
            metaPreventRun.Text = "" + metaPreventThreshExpectedUtility;
            metaTerminateRun.Text = "" + metaTerminateThreshExpectedUtility;
            // Sliders hold ten times the threshold, so 0.7 shows as 7. Setting Value raises the
            // slider's ValueChanged handler, which reads the value back and may move the other
            // thresholds to keep their order.
            ignore_slider.Value = ignoreThreshExpectedUtility * 10;
            prevent_slider.Value = preventThreshExpectedUtility * 10;
            react_slider.Value = reactThreshExpectedUtility * 10;
            metaReactSlider.Value = metaReactThreshExpectedUtility * 10;
            metaPreventSlider.Value = metaPreventThreshExpectedUtility * 10;
            metaTerminateSlider.Value = metaTerminateThreshExpectedUtility * 10;
            att_value_correlation_damping_factor_tb.Text = "" + attributeValueDampingFactor;
            att_generality_correlation_damping_factor_tb.Text = "" + attributeGenDampingFactor;
            kg_tb.Text = "" + kg;
            kv_tb.Text = "" + kv;
            if (attributeValueExp)
            {
                val_att_exp_cb.IsChecked = true;
            }
            else
            {
                val_att_exp_cb.IsChecked = false;
            }
            if (attGenExp)
            {
                gen_att_exp_cb.IsChecked = true;
            }
            else
            {
                gen_att_exp_cb.IsChecked = false;
            }
            if (isPveAttGenCorrelation)
            {
                att_gen_cor_pve_rb.IsChecked = true;
            }
            else
            {
                att_gen_cor_nve_rb.IsChecked = true;
            }
            if (isPveAttributeValueCorrelation)
            {
                value_of_att_cor_pve_rb.IsChecked = true;
            }
            else
            {
                value_of_att_cor_nve_rb.IsChecked = true;
            }
            isreload = false;
        }
        
        /// <summary>
        /// Rereads every setting and redraws on each key event it receives.
        /// </summary>
        private void keyPressedFreqCC(object sender, KeyEventArgs e)
        {
            process();
        }
        private void process()
        {
            // Named controls are null until InitializeComponent has connected them, so each one is
            // checked before use.
            if (this.att_value_correlation_damping_factor_tb != null)
            {
                string tempStr = att_value_correlation_damping_factor_tb.Text;
                double num7;
                // Text that does not parse, such as a lone minus sign, leaves the previous factor
                // unchanged.
                if (double.TryParse(tempStr, out num7))
                {
                    attributeValueDampingFactor = System.Convert.ToDouble(tempStr);
                }
            }
            if (this.att_generality_correlation_damping_factor_tb != null)
            {
                string tempStr = att_generality_correlation_damping_factor_tb.Text;
                double num7;
                if (double.TryParse(tempStr, out num7))
                {
                    attributeGenDampingFactor = System.Convert.ToDouble(tempStr);
                }
            }
            // While isreload is true, the exponential flags can only be set, never cleared. A call
            // made during reloadVars, before both check boxes are restored, therefore cannot wipe
            // a stored true value from a box not yet set.
            if (!isreload)
            {
                if (this.val_att_exp_cb != null)
                {
                    if ((bool)val_att_exp_cb.IsChecked)
                    {
                        attributeValueExp = true;
                    }
                    if (!(bool)val_att_exp_cb.IsChecked)
                    {
                        attributeValueExp = false;
                    }
                }
                if (this.gen_att_exp_cb != null)
                {
                    if ((bool)gen_att_exp_cb.IsChecked)
                    {
                        attGenExp = true;
                    }
                    if (!(bool)gen_att_exp_cb.IsChecked)
                    {
                        attGenExp = false;
                    }
                }
            }
            else {
                if (this.val_att_exp_cb != null)
                {
                    if ((bool)val_att_exp_cb.IsChecked)
                    {
                        attributeValueExp = true;
                    }
                }
                if (this.gen_att_exp_cb != null)
                {
                    if ((bool)gen_att_exp_cb.IsChecked)
                    {
                        attGenExp = true;
                    }
                }
            }
                if (this.value_of_att_cor_pve_rb != null)
                {
                    // The negative button is read only when the positive one is unchecked; with
                    // neither checked, the stored sign stays as it was.
                    if ((bool)value_of_att_cor_pve_rb.IsChecked)
                    {
                        isPveAttributeValueCorrelation = true;
                    }
                    else if ((bool)value_of_att_cor_nve_rb.IsChecked)
                    {
                        isPveAttributeValueCorrelation = false;
                    }
                }
                if (this.att_gen_cor_pve_rb != null)
                {
                    if ((bool)att_gen_cor_pve_rb.IsChecked)
                    {
                        isPveAttGenCorrelation = true;
                    }
                    else if ((bool)att_gen_cor_nve_rb.IsChecked)
                    {
                        isPveAttGenCorrelation = false;
                    }
                }
                // Old graphs are cleared first; without this, each call would stack another line
                // and another marker set on both plotters.
                if (this.plotter1 != null && this.plotter3 != null)
                {
                    this.ClearLines();
                    reloadAttValueGraph();
                    reloadAttGenGraph();
                }
                // Rewrites the threshold labels from the stored values; nothing here changes a
                // threshold.
                if (this.ignoreRun != null && this.preventRun1 != null && this.preventRun != null && this.reactRun1 != null && this.reactRun2 != null && this.reactRun3!=null)
                {
                    ignoreRun.Text = "" + ignoreThreshExpectedUtility;
                    reactRun1.Text = "" + ignoreThreshExpectedUtility;
                    reactRun2.Text = "" + reactThreshExpectedUtility;
                    reactRun3.Text = "" + reactThreshExpectedUtility;
                    preventRun.Text = "" + preventThreshExpectedUtility;
                    preventRun1.Text = "" + preventThreshExpectedUtility;
                }
                if (this.metaReactRun != null && this.metaPreventRun != null && metaTerminateRun != null)
                {
                    metaReactRun.Text = "" + metaReactThreshExpectedUtility;
                    metaPreventRun.Text = "" + metaPreventThreshExpectedUtility;
                    metaTerminateRun.Text = "" + metaTerminateThreshExpectedUtility;
                }
        }
        public void ClearLines()
        {
            // Matching children are collected first and removed after the loop, because removing
            // from Children while enumerating it would break the enumeration. Only line and marker
            // graphs are removed, so the other plotter children stay.
            Collection<IPlotterElement> lineGraphsToRemove = new Collection<IPlotterElement>();
            foreach (var child in plotter1.Children)
            {
                IPlotterElement graph = child as IPlotterElement;
                if (graph is LineGraph || graph is ElementMarkerPointsGraph)
                    lineGraphsToRemove.Add(graph);
            }
            foreach (var graph in lineGraphsToRemove)
            {
                IPlotterElement temp = graph as IPlotterElement;
                plotter1.Children.Remove(temp);
            }
            Collection<IPlotterElement> lineGraphsToRemove1 = new Collection<IPlotterElement>();
            foreach (var child in plotter3.Children)
            {
                IPlotterElement graph = child as IPlotterElement;
                if (graph is LineGraph || graph is ElementMarkerPointsGraph)
                    lineGraphsToRemove1.Add(graph);
            }
            foreach (var graph in lineGraphsToRemove1)
            {
                IPlotterElement temp = graph as IPlotterElement;
                plotter3.Children.Remove(temp);
            }
        }
        /// <summary>
        /// Samples the value curve at x = 0, 0.1, ..., 1, the range of the sensitivity scores that
        /// AdaptationStratagy interpolates on.
        /// </summary>
        private void reloadAttValueGraph()
        {
            x_AttVal = new double[11];
            y_AttVal = new double[11];
            computeCurve(x_AttVal, y_AttVal, attributeValueDampingFactor, isPveAttributeValueCorrelation, attributeValueExp);
            drawCurve(plotter1, x_AttVal, y_AttVal);
        }
        /// <summary>
        /// Samples the generality curve at x = 0, 0.1, ..., 1, the range of the obfuscation scores.
        /// </summary>
        private void reloadAttGenGraph()
        {
            x_attGen = new double[11];
            y_attGen = new double[11];
            computeCurve(x_attGen, y_attGen, attributeGenDampingFactor, isPveAttGenCorrelation, attGenExp);
            drawCurve(plotter3, x_attGen, y_attGen);
        }
        /// <summary>
        /// A positive correlation gives y = d·x, or y = 1 - e^(-d·x) when exponential (the same
        /// slope d at 0, damped towards 1); a negative one gives 1 minus that. For example d = 2,
        /// positive and linear, gives y = 1.2 at x = 0.6.
        /// </summary>
        private static void computeCurve(double[] x, double[] y, double d, bool isPve, bool isExp)
        {
            for (int i = 0; i < x.Length; i++)
            {
                // x steps by 0.1 from 0, so the array length sets the range: 11 slots end at x =
                // 1. With d = 1, negative and exponential, x = 1 gives f = 1 − e^−1 ≈ 0.632 and y
                // ≈ 0.368.
                x[i] = i / 10d;
                double f = isExp ? 1 - Math.Exp(-d * x[i]) : d * x[i];
                y[i] = isPve ? f : 1 - f;
            }
        }
        private static void drawCurve(ChartPlotter plotter, double[] x, double[] y)
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i < x.Length; i++)
            {
                points.Add(new Point(x[i], y[i]));
            }
            EnumerableDataSource<Point> source = new EnumerableDataSource<Point>(points);
            // The identity mapping plots each Point's X and Y as they are.
            source.SetXYMapping(p => p);
            plotter.Children.Add(new LineGraph(source));
            // A second graph over the same source puts a red marker of Size 10 on each sample, on
            // top of the line.
            plotter.Children.Add(new ElementMarkerPointsGraph(source) { Marker = new SampleMarker() { Size = 10, Brush = Brushes.Red } });
        }
        private void metaReactSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The meta thresholds have no ordering rule: each slider only scales its value by 1/10
            // and updates its own label.
            metaReactThreshExpectedUtility = metaReactSlider.Value / 10;
            metaReactRun.Text = "" + metaReactThreshExpectedUtility;
        }
        private void metaPreventSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            metaPreventThreshExpectedUtility = metaPreventSlider.Value / 10;
            metaPreventRun.Text = "" + metaPreventThreshExpectedUtility;
        }
        private void metaTerminateSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            metaTerminateThreshExpectedUtility = metaTerminateSlider.Value / 10;
            metaTerminateRun.Text = "" + metaTerminateThreshExpectedUtility;
        }
        private void ignoreSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            ignoreThreshExpectedUtility = ignore_slider.Value / 10;
            // Raising ignore above react or prevent drags them up to it. For example, moving
            // ignore from 0.3 to 0.8 with react 0.5 and prevent 0.9 makes react 0.8 and leaves
            // prevent at 0.9. Setting the other slider's Value also runs that slider's own
            // handler.
            if (ignoreThreshExpectedUtility > reactThreshExpectedUtility)
            {
                reactThreshExpectedUtility = ignoreThreshExpectedUtility;
                react_slider.Value = ignoreThreshExpectedUtility*10;
            }
            if (ignoreThreshExpectedUtility > preventThreshExpectedUtility)
            {
                preventThreshExpectedUtility = ignoreThreshExpectedUtility;
                prevent_slider.Value = ignoreThreshExpectedUtility*10;
            }
            ignoreRun.Text = "" + ignoreThreshExpectedUtility;
            reactRun1.Text = "" + ignoreThreshExpectedUtility;
            reactRun2.Text = "" + reactThreshExpectedUtility;
            reactRun3.Text = "" + reactThreshExpectedUtility;
            preventRun.Text = "" + preventThreshExpectedUtility;
            preventRun1.Text = "" + preventThreshExpectedUtility;
        }

        private void reactSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            reactThreshExpectedUtility = react_slider.Value / 10;
            // React is the middle threshold: lowering it below ignore pulls ignore down, and
            // raising it above prevent pushes prevent up. For example, react 0.2 with ignore 0.3
            // sets ignore to 0.2.
            if (reactThreshExpectedUtility < ignoreThreshExpectedUtility)
            {
                ignoreThreshExpectedUtility = reactThreshExpectedUtility;
                ignore_slider.Value = reactThreshExpectedUtility*10;
            }
            if (reactThreshExpectedUtility > preventThreshExpectedUtility)
            {
                preventThreshExpectedUtility = reactThreshExpectedUtility;
                prevent_slider.Value = reactThreshExpectedUtility*10;
            }
            ignoreRun.Text = "" + ignoreThreshExpectedUtility;
            reactRun1.Text = "" + ignoreThreshExpectedUtility;
            reactRun2.Text = "" + reactThreshExpectedUtility;
            reactRun3.Text = "" + reactThreshExpectedUtility;
            preventRun.Text = "" + preventThreshExpectedUtility;
            preventRun1.Text = "" + preventThreshExpectedUtility;
        }
        private void preventSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            preventThreshExpectedUtility = prevent_slider.Value / 10;
            // Prevent is the top threshold, so it can only pull the two below it down, never up.
            if (preventThreshExpectedUtility < ignoreThreshExpectedUtility)
            {
                ignoreThreshExpectedUtility = preventThreshExpectedUtility;
                ignore_slider.Value = preventThreshExpectedUtility*10;
            }
            if (preventThreshExpectedUtility < reactThreshExpectedUtility)
            {
                reactThreshExpectedUtility = preventThreshExpectedUtility;
                react_slider.Value = preventThreshExpectedUtility*10;
            }
            ignoreRun.Text = "" + ignoreThreshExpectedUtility;
            reactRun1.Text = "" + ignoreThreshExpectedUtility;
            reactRun2.Text = "" + reactThreshExpectedUtility;
            reactRun3.Text = "" + reactThreshExpectedUtility;
            preventRun.Text = "" + preventThreshExpectedUtility;
            preventRun1.Text = "" + preventThreshExpectedUtility;
        }
        private void close_b_Click(object sender, RoutedEventArgs e)
        {
            // kv and kg are parsed only here, so closing the window any other way keeps their old
            // values, and text that does not parse also keeps the old value.
            if (this.kv_tb != null)
            {
                string tempStr = kv_tb.Text;
                double num7;
                if (double.TryParse(tempStr, out num7))
                {
                    kv = System.Convert.ToDouble(tempStr);
                }
            }
            if (this.kg_tb != null)
            {
                string tempStr = kg_tb.Text;
                double num7;
                if (double.TryParse(tempStr, out num7))
                {
                    kg = System.Convert.ToDouble(tempStr);
                }
            }
            this.Close();
        }

        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            // Each check box or radio button change that reaches this handler rereads the settings
            // and redraws through process.
            process();
        }
    }
    /// <summary>
    /// Draws each sample as a filled Canvas in Brush, Size / 2 on each side, with a tooltip holding
    /// ToolTipText.
    /// </summary>
    public class SampleMarker : ShapeElementPointMarker
    {        
        public override System.Windows.UIElement CreateMarker()
        {
            Canvas marker = new Canvas() { Width = 10, Height = Size };
            marker.Width = Size / 2d;
            marker.Height = Size / 2d;
            marker.Background = Brush;

            if (ToolTipText != String.Empty)
            {
                ToolTip toolTip = new ToolTip();
                toolTip.Content = ToolTipText;

                marker.ToolTip = toolTip;
            }

            return marker;
        }

        public override void SetPosition(System.Windows.UIElement marker, System.Windows.Point screenPoint)
        {
            Canvas.SetLeft(marker, screenPoint.X - Size / 2);
            Canvas.SetTop(marker, screenPoint.Y - Size / 2);
        }
    }
}
