using System;
using System.Reflection;

using System.IO;

using System.ComponentModel;
using System.Windows.Forms;
using BelveLio.Resources;
using BelveLio;
using Caltetix.Model;
using JallaNix.Workspace.Models;

namespace Caltetix.View.Dialog
{
	/// <summary>
	/// Supplies the text for the About dialog: assembly attributes of the executing assembly plus
	/// details of the connected logger, if any.
	/// </summary>
	public class AboutLVM
	{
		private DataLogger _logger = null;

		/// <summary>
		/// A null logger is allowed; LoggerVersion then returns an empty string.
		/// </summary>
		public AboutLVM( DataLogger myLogger )
		{
			_logger = myLogger;
		}

		#region Assembly Attribute Accessors

		public string AssemblyTitle
		{
			get
			{
				// Get all Title attributes on this assembly
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyTitleAttribute ), false );
				// If there is at least one Title attribute
				if ( attributes.Length > 0 )
				{
					// Select the first one
					AssemblyTitleAttribute titleAttribute = ( AssemblyTitleAttribute ) attributes[0];
					// If it is not an empty string, return it
					if ( titleAttribute.Title != "" )
						return titleAttribute.Title;
				}
				// If there was no Title attribute, or if the Title attribute was the empty string, fall back to the assembly name
				return System.IO.Path.GetFileNameWithoutExtension( Assembly.GetExecutingAssembly().GetName().ToString() );
			}
		}

		public string AssemblyVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		public string AssemblyDescription
		{
			get
			{
				// Get all Description attributes on this assembly
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyDescriptionAttribute ), false );
				// If there aren't any Description attributes, return an empty string
				if ( attributes.Length == 0 )
					return "";
				// If there is a Description attribute, return its value
				return ( ( AssemblyDescriptionAttribute ) attributes[0] ).Description;
			}
		}

		public static string AssemblyProduct
		{
			get
			{
				// Get all Product attributes on this assembly
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyProductAttribute ), false );
				// If there aren't any Product attributes, return an empty string
				if ( attributes.Length == 0 )
					return "";
				// If there is a Product attribute, return its value
				return ( ( AssemblyProductAttribute ) attributes[0] ).Product;
			}
		}

		public string AssemblyCopyright
		{
			get
			{
				// Get all Copyright attributes on this assembly
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyCopyrightAttribute ), false );
				// If there aren't any Copyright attributes, return a default notice
				if ( attributes.Length == 0 )
					return "Copyright 2012";
				// If there is a Copyright attribute, return its value
				return ( ( AssemblyCopyrightAttribute ) attributes[0] ).Copyright;
			}
		}
		public static string AssemblyCompany
		{
			get
			{
				// Get all Company attributes on this assembly
				object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyCompanyAttribute ), false );
				// If there aren't any Company attributes, return an empty string
				if ( attributes.Length == 0 )
					return "";
				// If there is a Company attribute, return its value
				return ( ( AssemblyCompanyAttribute ) attributes[0] ).Company;
			}
		}
		#endregion
		
		#region Logger Related Information

		public string LoggerVersion
		{
			get
			{
				// Returns an empty string unless a logger is present and connected, so the dialog
				// shows no logger block at all.
				if( _logger == null || _logger.isConnected() == false )
					return "";
				// The leading blank lines separate this block from whatever text it is appended
				// to.
				string retStr = "\n\nConnected to: ";
				 DataLoggerModel.DataLoggerModels model = _logger.Configuration.Model;
				// The model enum's integer value indexes DataLoggerModel.types, so every enum
				// value needs a matching entry there or this throws.
				retStr += DataLoggerModel.types[ (int)model ] + ",\nID: " + _logger.Configuration.Id;
				
				BelveLio.utils.SoftwareVersion firmwareVersion = _logger.CurrentFirmwareVersion ;
				// The third field is the IoType enum cast to int, so a firmware of 2.5 with IoType
				// value 1 shows as "2.5.1".
				retStr += "\nVersion: " + firmwareVersion.MajorRevision.ToString() + "." +
					firmwareVersion.MinorRevision.ToString() + "." + (int)firmwareVersion.IoType;
				return retStr;
			}
		}
		#endregion Logger Related Information
	}
}
