/*
 * Static holder for the current data logger and sensor selection, plus helpers that read or move
 * the project explorer tree selection on the main form. The logger and sensor are linked: choosing
 * a logger whose id differs, ignoring case, from the current one clears the sensor, while
 * re-selecting the same logger keeps it. Callers then read CurrentDataLogger and CurrentSensor
 * from anywhere without holding a reference.
 */
using System;
using Caltetix.Model;
using JallaNix.Workspace.Configuration;
using Caltetix.View;
using System.Windows.Forms;

namespace Caltetix.Controller
{
    public class Navigator
    {
		#region Instance Variables

		private static NLog.Logger log = Program.Log;

		/// <summary>
		/// Shared by every caller in the process, since all members are static.
		/// </summary>
		private static DataLogger _currentDataLogger = null;
		private static Sensor _currentSensor = null;

		#endregion

		#region Static ' Getters and Setters
		/// <summary>
		/// Gets Selected Sensor
		/// </summary>
		public static Sensor CurrentSensor
		{
			get { return _currentSensor; }
		}

		/// <summary>
		/// Wraps the config in a new Sensor each call; a null config clears the selection.
		/// </summary>
		public static void SetCurrentSensor(SensorConfig currentSensorConfig)
		{
			if (null == currentSensorConfig)
			{
				_currentSensor = null;
			}
			else
			{
                _currentSensor = new Sensor(currentSensorConfig);
			}
		}
		/// <summary>
		/// Gets Selected Data Logger
		/// </summary>
		public static DataLogger CurrentDataLogger
		{
            get { return _currentDataLogger; }
		}
        /// <summary>
        /// Gets selected project
        /// </summary>
        public static ProjectConfig getCurrentProject()
        {
            ProjectExplorer projExplorer = Program.MainForm.ProjectExplorer;
            if (projExplorer.IsProjectSelected)
            {
                // The selected node's Tag is read as a ProjectConfig only when IsProjectSelected
                // is true; otherwise null is returned.
                return (ProjectConfig)projExplorer.CurrentNodeSelection.Tag;
            }
            return null;
        }

		public static void setCurrentDataLogger(DataLogger currentDataLogger)
		{
			// A first selection also clears the sensor. Ids "LC1" and "lc1" count as equal, so the
			// sensor would be kept.
			if (null == _currentDataLogger
			      || false == currentDataLogger.getId()
								.Equals(_currentDataLogger.getId()
								      , StringComparison.OrdinalIgnoreCase)
			)
			{
				_currentSensor = null;
			}
            _currentDataLogger = currentDataLogger;
        }
        public static void setCurrentDataLogger(DataLoggerConfig dataLoggerConfig)
        {
            if (null != dataLoggerConfig)
            {
                // A fresh DataLogger is built from the config on each call and then goes through
                // the id check above.
                setCurrentDataLogger(DataLoggerFactory.createDataLogger(dataLoggerConfig));
            }
            else
            {
                log.Error("Invalid Datalogger configuration selected");
            }
        }

        public static void showNode(TreeNode node)
        {
            ProjectExplorer tree = Program.MainForm.ProjectExplorer;
            tree.SelectedNode = node;
            node.Expand();
        }
        /// <summary>
        /// Only expands the node already selected; the selection itself does not change.
        /// </summary>
        public static void reSelectCurrentSelection()
        {
            ProjectExplorer tree = Program.MainForm.ProjectExplorer;
            TreeNode node = tree.SelectedNode;
            node.Expand();
        }

        public static void showProperties(BaseConfigObject baseConfig)
        {

        }	

		#endregion


    }
}
