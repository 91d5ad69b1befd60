/*
 * An ASP.NET web control for picking a time of day, held as a TimeSpan in view state, with
 * TimeSpan.MinValue standing for "no time". Child input controls are built, filled from post data
 * and given their settings by an action object that CreateChildControls gets from
 * TimePickerDisplayTypeActionFactory, so any member that touches that action depends on child
 * controls having been created first. Page_PreRenderComplete asks for post data and registers the
 * Datejs, coolite and timepicker scripts in inline, file or embedded form. Render adds a client
 * start-up script, built by reflection from the properties marked ClientAccessible. On postback
 * the ASP.NET cycle calls LoadPostData and then RaisePostDataChangedEvent, which raises
 * SelectionChanged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;

// the scripts TimePicker registers (RegisterScripts), served through WebResource.axd
[assembly: WebResource("TallaVel.Scripts.coolite.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.timepicker.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.time.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-af-ZA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-AE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-BH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-DZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-EG.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-IQ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-JO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-KW.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-LB.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-LY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-MA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-OM.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-QA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-SA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-SY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-TN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ar-YE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-az-Cyrl-AZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-az-Latn-AZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-be-BY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-bg-BG.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-bs-Latn-BA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ca-ES.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-cs-CZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-cy-GB.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-da-DK.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-de-AT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-de-CH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-de-DE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-de-LI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-de-LU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-dv-MV.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-el-GR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-029.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-AU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-BZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-CA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-GB.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-IE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-JM.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-NZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-PH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-TT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-US.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-ZA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-en-ZW.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-AR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-BO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-CL.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-CO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-CR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-DO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-EC.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-ES.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-GT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-HN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-MX.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-NI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-PA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-PE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-PR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-PY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-SV.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-UY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-es-VE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-et-EE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-eu-ES.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fa-IR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fi-FI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fo-FO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-BE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-CA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-CH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-FR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-LU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-fr-MC.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-gl-ES.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-gu-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-he-IL.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-hi-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-hr-BA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-hr-HR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-hu-HU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-hy-AM.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-id-ID.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-is-IS.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-it-CH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-it-IT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ja-JP.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ka-GE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-kk-KZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-kn-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ko-KR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-kok-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ky-KG.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-lt-LT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-lv-LV.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-mi-NZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-mk-MK.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-mn-MN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-mr-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ms-BN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ms-MY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-mt-MT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-nb-NO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-nl-BE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-nl-NL.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-nn-NO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ns-ZA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-pa-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-pl-PL.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-pt-BR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-pt-PT.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-quz-BO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-quz-EC.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-quz-PE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ro-RO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ru-RU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sa-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-se-FI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-se-NO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-se-SE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sk-SK.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sl-SI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sma-NO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sma-SE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-smj-NO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-smj-SE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-smn-FI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sms-FI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sq-AL.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sr-Cyrl-BA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sr-Cyrl-CS.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sr-Latn-BA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sr-Latn-CS.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sv-FI.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sv-SE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-sw-KE.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-syr-SY.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ta-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-te-IN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-th-TH.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-tn-ZA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-tr-TR.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-tt-RU.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-uk-UA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-ur-PK.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-uz-Cyrl-UZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-uz-Latn-UZ.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-vi-VN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-xh-ZA.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zh-CN.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zh-HK.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zh-MO.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zh-SG.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zh-TW.js", "text/javascript")]
[assembly: WebResource("TallaVel.Scripts.Datejs.date-zu-ZA.js", "text/javascript")]

namespace TallaVel
{
	/// <summary>
	/// Validators read SelectedTimeFormatted, so a null time (IsNull) reaches them as an empty
	/// string. The control registers itself for post data in Page_PreRenderComplete and handles it
	/// through IPostBackDataHandler.
	/// </summary>
	[ToolboxData("<{0}:TimePicker runat=server></{0}:TimePicker>")]
	[DefaultEvent("SelectionChanged")]
	[DefaultProperty("SelectedTime")]
	[ValidationProperty("SelectedTimeFormatted")]
	[ToolboxBitmap(typeof(TimePicker), "Resources.TimePicker.bmp")]
	[Designer(typeof(TimePickerDesigner))]
	[SupportsEventValidation]
	[Description("")]
	public class TimePicker : BDPControl, INamingContainer, IPostBackDataHandler
	{

		/// <summary>
		/// Key object under which SelectionChanged handlers are stored in the Events list. One
		/// shared instance serves every TimePicker.
		/// </summary>
		private static readonly object EventSelectionChanged = new object();

		#region Declarations

		/// <summary>
		/// Set only by CreateChildControls, which builds a new one on each call. It stays null
		/// until child controls exist.
		/// </summary>
		TimePickerDisplayTypeActionBase action;
		Style designatorStyle;
		Style hourStyle;
		/// <summary>
		/// True by default. SetIsTime can clear it, and every SelectedTime assignment sets it back
		/// to true.
		/// </summary>
		bool isTime = true;
		/// <summary>
		/// Read and reset by the ChildControlStructureChanged getter, which reports a true value
		/// only once.
		/// </summary>
		bool childControlStructureChanged;
		Style inputStyle;
		ListItemCollection items;
		Style minuteStyle;
		/// <summary>
		/// The last value the ExpandedTimeFormat getter produced. ChildControlStructureChanged
		/// compares against it to notice that TimeFormat or the culture changed the pattern.
		/// </summary>
		string oldExpandedTimeFormat;
		Style secondStyle;
		/// <summary>
		/// While true and ParsingCulture is set, FormatInfo uses ParsingCulture. LoadPostData sets
		/// it to false, so after a postback has been loaded, formatting and parsing use the current
		/// thread culture.
		/// </summary>
		bool useParsingCulture = true;

		#endregion

		#region Events

		/// <summary>
		/// Handlers go into the inherited Events list rather than a delegate field.
		/// OnSelectionChanged raises them after RaisePostDataChangedEvent.
		/// </summary>
		[Description("Raised when the user selects a new date.")]
		[Category("Change")]
		public event EventHandler SelectionChanged
		{
			add { Events.AddHandler(EventSelectionChanged, value); }
			remove { Events.RemoveHandler(EventSelectionChanged, value); }
		}

		#endregion

		#region Functions

		/// <summary>
		/// Writes the outer tag's attributes before the base attributes. RenderBeginTag calls it
		/// directly.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (DesignMode)
			{
				// In design mode these entries are written into the control's own Style
				// collection, so they stay set for the rest of the designer session.
				Style["white-space"] = "nowrap";
				Style["vertical-align"] = "middle";
			}

			// Always added first, so the wrapper renders inline beside surrounding text.
			writer.AddStyleAttribute("display", "inline");

			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Clears the SelectedTime property.
		/// </summary>
		public void Clear()
		{
			// MinValue is the null marker: IsNull becomes true, SelectedValue returns null and
			// SelectedTimeFormatted returns an empty string.
			SelectedTime = TimeSpan.MinValue;
		}

		/// <summary>
		/// OVERRIDING: BDPControl->Control->CreateChildControls()
		/// </summary>
		protected override void CreateChildControls()
		{
			// Each call replaces the action. The Controls getter and Render can call this again,
			// and the action object is swapped each time.
			action = TimePickerDisplayTypeActionFactory.CreateInstance(this);
			action.CreateChildControls();

			base.CreateChildControls();
		}

		/// <summary>
		/// Checks the attributes of a property to determine what the default should be.
		/// </summary>
		protected object GetDefaultValue(PropertyInfo property)
		{
			// Only the DefaultValueAttribute declared on the property itself is read (inherit is
			// false).
			object[] defaults = property.GetCustomAttributes(typeof(DefaultValueAttribute), false);
			if (defaults.Length > 0)
			{
				return ((DefaultValueAttribute)defaults[0]).Value;
			}
			else
			{
				// Properties without a DefaultValueAttribute get an empty string as their default.
				// For example, OnClientSelectionChanged is empty when unset, so it equals this
				// default and is left out of the client script. MaximumTime, a TimeSpan, never
				// equals a string, so it always passes the default test.
				return string.Empty;
			}
		}

		/// <summary>
		/// IPostBackDataHandler->LoadPostData()
		/// </summary>
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// Makes sure the action exists before post data is read, because at this stage of the
			// postback the children may not have been built yet.
			EnsureChildControls();
			// The action reads its own inputs from the post collection and reports whether the
			// selection changed. When it returns true, ASP.NET later calls
			// RaisePostDataChangedEvent.
			bool newSelection = action.LoadPostData(postCollection);
			// From here on FormatInfo ignores ParsingCulture and uses the thread culture.
			useParsingCulture = false;
			return newSelection;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		/// <summary>
		/// Raises the SelectionChanged event.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			//raise the on selection changed event
			EventHandler selectionChangedHandler = (EventHandler)Events[EventSelectionChanged];
			// The entry is null when nobody subscribed, so raising the event then does nothing.
			if (selectionChangedHandler != null)
				selectionChangedHandler(this, e);
		}

		/// <summary>
		/// Handles the Page.PreRenderComplete Event. Used to register and render scripts.
		/// </summary>
		protected override void Page_PreRenderComplete(object sender, EventArgs e)
		{
			// Only an enabled control asks to receive post data. Enabled also checks parent
			// WebControls, so a TimePicker inside a disabled Panel is not registered and
			// LoadPostData is not called for it.
			if (Page != null && Enabled)
			{
				Page.RegisterRequiresPostBack(this);
			}

			if (!DesignMode)
			{
				RegisterScripts();

				// During an ASP.NET AJAX partial render, the init script is also registered as a
				// start-up script keyed by ClientID plus "_Init". Children are updated first,
				// because the script includes the action's InputJavaScriptArgs.
				if (BrowserCaps.IsASPNETAJAXPartialRender)
				{
					action.SetChildProperties();
					ClientScript.RegisterStartupScript(ClientID + "_Init", ClientInitializationScript);
				}

				// Writes out everything registered above through the inherited ClientScript
				// helper. It runs after RegisterScripts and the optional start-up script so that
				// both are included.
				ClientScript.RenderScripts();
			}
		}

		/// <summary>
		/// IPostBackDataHandler->RaisePostDataChangedEvent()
		/// </summary>
		public void RaisePostDataChangedEvent()
		{
			OnSelectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Registers the the JavaScript resources.
		/// </summary>
		private void RegisterScripts()
		{
			// the Datejs culture file of the current culture; a neutral or invariant culture, or one Datejs has no file of, takes en-US
			string cultureName = CultureInfo.CreateSpecificCulture(Thread.CurrentThread.CurrentCulture.Name).Name;
			if (typeof(TimePicker).Assembly.GetManifestResourceInfo("TallaVel.Scripts.Datejs.date-" + cultureName + ".js") == null) cultureName = "en-US";
			// All three branches register the same four scripts in the same order: culture file,
			// time library, coolite and timepicker. Inline and Embedded pass manifest resource
			// names. File builds URLs from ResourcePath, for example ResourcePath "/js/" with
			// culture fr-FR gives "/js/Datejs/date-fr-FR.js" before ResolveUrl. Any other enum
			// value registers nothing.
			switch (RenderJavaScript)
			{
				case ResourceLocationType.Inline:
					ClientScript.RegisterClientScriptBlock("TallaVel.Scripts.Datejs.date-" + cultureName + ".js");
					ClientScript.RegisterClientScriptBlock("TallaVel.Scripts.Datejs.time.js");
					ClientScript.RegisterClientScriptBlock("TallaVel.Scripts.coolite.js");
					ClientScript.RegisterClientScriptBlock("TallaVel.Scripts.timepicker.js");
					break;
				case ResourceLocationType.File:
					// In File mode only the culture file's folder and name pattern are fixed. The
					// time and timepicker file names come from TimeLibraryFileName and
					// JavaScriptFileName.
					ClientScript.RegisterClientScriptInclude("Datejs_Library", ResolveUrl(ResourcePath + "Datejs/date-" + cultureName + ".js"));
					ClientScript.RegisterClientScriptInclude("Datejs_Time_Library", ResolveUrl(ResourcePath + TimeLibraryFileName));
					ClientScript.RegisterClientScriptInclude("Coolite_Library", ResolveUrl(ResourcePath + "coolite.js"));
					ClientScript.RegisterClientScriptInclude("TimePicker_Library", ResolveUrl(ResourcePath + JavaScriptFileName));
					break;
				case ResourceLocationType.Embedded:
					ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.Datejs.date-" + cultureName + ".js");
					ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.Datejs.time.js");
					ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.coolite.js");
					ClientScript.RegisterClientScriptInclude("TallaVel.Scripts.timepicker.js");
					break;
			}
		}

		/// <summary>
		/// OVERRIDING: Page->Control->Render()
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			// Reading ChildControlStructureChanged may reset its flag, so it is evaluated only
			// once here. Clearing ChildControlsCreated makes EnsureChildControls call
			// CreateChildControls again, which builds a fresh action.
			if (ChildControlStructureChanged || DesignMode)
			{
				ChildControlsCreated = false;
				EnsureChildControls();
			}

			// Copies the current TimePicker settings onto the child controls right before they
			// render. Property changes made after PreRender still show up.
			action.SetChildProperties();

			if (!DesignMode)
			{
				// The init script is wrapped in CDATA comment markers so the markup stays valid
				// XHTML. A script element is added on every render outside design mode.
				LiteralControl scriptControl = new LiteralControl(string.Format("<script type=\"text/javascript\">\n" +
													"//<![CDATA[\n" +
													"{0}\n" +
													"//]]>\n</script>", ClientInitializationScript));

				// Adding the script to Controls makes base.Render write it after the input
				// children, so the elements the script refers to already exist in the page.
				Controls.Add(scriptControl);
			}

			base.Render(writer);
		}

		/// <summary>
		/// Writes the attributes from AddAttributesToRender and opens the TagKey element. Outside
		/// design mode it also writes an HTML comment carrying the ClientID and the executing
		/// assembly's version.
		/// </summary>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			AddAttributesToRender(writer);
			writer.RenderBeginTag(TagKey);

			//for debugging. output this control's render version and client ID
			if (!DesignMode)
			{
				writer.Write(string.Format("<!-- ClientID: {0}, Version: {1} -->", ClientID, Assembly.GetExecutingAssembly().GetName().Version.ToString()));
			}
		}

		/// <summary>
		/// Sets whether the control is a time control or not. Used when DatePicker and TimePicker are on the same control.
		/// </summary>
		/// <param name="value"></param>
		internal void SetIsTime(bool value)
		{
			// Any later SelectedTime assignment sets isTime back to true.
			isTime = value;
		}

		//allows a client script to call the functions that are in IPostBackDataHandler
		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// Explicit interface member that forwards to the protected virtual overload, so
			// subclasses can change post-data handling by overriding it.
			return LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent()
		{
			// Forwards to the public method, which raises SelectionChanged.
			RaisePostDataChangedEvent();
		}

		#endregion

        #region Attributes

        /// <summary>
        /// Copied onto the child TextBox or DropDownList by PreRenderInput. Because it is
        /// ClientAccessible, it is written into the client script as "autoPostBack:true" only when
        /// true, since false matches its default.
        /// </summary>
        [DefaultValue(false)]
        [Description("Automatically postback to the server after the date is modified.")]
        [ClientAccessible]
        [Category("Behavior")]
        public bool AutoPostBack
        {
            get
            {
                object val = ViewState["AutoPostBack"];
                return val != null ? (bool)val : false;
            }
            set { ViewState["AutoPostBack"] = value; }
        }

        /// <summary>
        /// Builds a script of the form: var ClientID = (Coolite.TimePicker) ? new
        /// Coolite.TimePicker({clientID:"...", settings..., events:{...}}).applyTo({inputs}) :
        /// alert(...). Settings come from public ClientAccessible properties whose names do not end
        /// in "Style", and only those whose value differs from GetDefaultValue. Reflection order
        /// decides the order of the entries.
        /// </summary>
        protected override string ClientInitializationScript
        {
            get
            {
                // Collects the onClient* properties separately so they can be nested under a
                // single events object.
                StringBuilder sbEvents = new StringBuilder(255);
                StringBuilder sb = new StringBuilder();

                sb.Append("var " + ClientID + " = (Coolite.TimePicker) ? new Coolite.TimePicker({");
                sb.Append("clientID:\"" + ClientID + "\",");

                //outputs properties that are available and are not at their default
                foreach (PropertyInfo property in GetType().GetProperties())
                {
                    //make sure it is a client accessible property that is not a style
                    if (property.GetCustomAttributes(typeof(ClientAccessibleAttribute), false).Length > 0 && !property.Name.EndsWith("Style"))
                    {
                        object defaultValue = GetDefaultValue(property);
                        object propValue = property.GetValue(this, null);

                        // Equals is called on the default, so its type matters. An int default of
                        // -1 equals an unset HourIncrement, which is skipped. An empty-string
                        // default never equals a TimeSpan, so TimeSpan properties always reach the
                        // TimeSpan branch below.
                        if (!defaultValue.Equals(propValue))
                        {
                            // Lower-cases only the first letter, for example "HourIncrement"
                            // becomes "hourIncrement" and "ExpandedTimeFormat" becomes
                            // "expandedTimeFormat".
                            string propName = property.Name.Substring(0, 1).ToLower(CultureInfo.InvariantCulture) + property.Name.Substring(1, property.Name.Length - 1);

                            if (property.PropertyType == typeof(int) || property.PropertyType == typeof(bool))
                            {
                                // Written without quotes. Lower-casing turns True into true, so
                                // MinuteIncrement 15 gives "minuteIncrement:15," and ReadOnly
                                // gives "readOnly:true,".
                                sb.Append(propName + ":" + property.GetValue(this, null).ToString().ToLower(CultureInfo.InvariantCulture) + ",");
                            }
                            else if (property.PropertyType == typeof(TimeSpan))
                            {
                                TimeSpan ts = (TimeSpan)property.GetValue(this, null);
                                // The MinValue and MaxValue defaults of MinimumTime and
                                // MaximumTime mean "no limit" and are left out. A set time such as
                                // 17:30 becomes "new TimeSpan(0, 17, 30, 0)", formatted with the
                                // invariant culture.
                                if (ts != TimeSpan.MinValue && ts != TimeSpan.MaxValue)
                                {
                                    string temp = "new TimeSpan({0}, {1}, {2}, {3})";
                                    sb.Append(propName + ":" + string.Format(CultureInfo.InvariantCulture, temp, ts.Days, ts.Hours, ts.Minutes, ts.Seconds) + ",");
                                }
                            }
                            else if (property.Name.EndsWith("Url"))
                            {
                                // Values of properties whose names end in "Url" are passed through
                                // ResolveUrl, so application-relative paths reach the client as
                                // usable URLs.
                                sb.Append(propName + ":\"" + ResolveUrl(property.GetValue(this, null).ToString()) + "\",");
                            }
                            else if (propName.StartsWith("onClient"))
                            {
                                // Takes "onClient" off and lower-cases the next letter. For
                                // example, OnClientSelectionChanged "onChanged" yields
                                // selectionChanged:"onChanged", placed in sbEvents.
                                sbEvents.Append(propName.Substring(8, 1).ToLower(CultureInfo.InvariantCulture) + propName.Remove(0, 9) + ":\"" + propValue + "\",");
                            }
                            else if (propName == "expandedTimeFormat")
                            {
                                // The client receives the expanded pattern, such as "HH:mm", under
                                // the name timeFormat rather than the format specifier. It is
                                // written only when it differs from "h:mm tt".
                                sb.Append("timeFormat:\"" + property.GetValue(this, null) + "\",");
                            }
                            else
                            {
                                // Every other type, including enums such as DisplayType and
                                // strings such as NullTimeText, is written in quotes using its
                                // ToString text.
                                sb.Append(propName + ":\"" + property.GetValue(this, null) + "\",");
                            }
                        }
                    }
                }

                if (sbEvents.Length > 0)
                {
                    // Drops the trailing comma of the last event and wraps the list, for example
                    // giving events:{selectionChanged:"f"},.
                    sbEvents.Remove(sbEvents.Length - 1, 1);
                    sbEvents.Insert(0, "events:{");
                    sbEvents.Insert(sbEvents.Length, "},");

                    sb.Append(sbEvents);
                }

                // Removes the last trailing comma. There is always at least one, because clientID
                // is always written.
                sb.Remove(sb.Length - 1, 1);
                // The action's input arguments lose their last character before being placed in
                // the applyTo object. An empty string here would make Remove throw.
                string inputArgs = action.InputJavaScriptArgs;
                sb.Append("}).applyTo({" + inputArgs.Remove(inputArgs.Length - 1, 1) + "})");
                // If the page did not load the TimePicker library, the client sees an alert
                // instead of a broken constructor call.
                sb.Append(" : alert(\"Unable to find the required TimePicker JavaScript Library.\");");

                return sb.ToString();
            }
        }

		/// <summary>
		/// Any access to Controls can rebuild the children, and with them the action, when the
		/// structure changed. The check also consumes the one-shot flag behind
		/// ChildControlStructureChanged.
		/// </summary>
		public override ControlCollection Controls
		{
			get
			{
				if (ChildControlStructureChanged)
				{
					CreateChildControls();
				}

				return base.Controls;
			}
		}

		/// <summary>
		/// Created on first access. If view state tracking has already started, tracking is
		/// switched on for the new Style so later changes are saved. Its name ends in "Style", so
		/// it never goes into the client script.
		/// </summary>
		[Description("")]
		[Category("Style")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Style DesignatorStyle
		{
			get
			{
				if (designatorStyle == null)
				{
					designatorStyle = new Style();
					if (IsTrackingViewState)
					{
						((IStateManager)designatorStyle).TrackViewState();
					}
				}

				return designatorStyle;
			}
		}

		/// <summary>
		/// Assigning it clears ChildControlsCreated, so the next EnsureChildControls runs the
		/// factory again with the new display type. Only non-default values are sent to the client,
		/// as quoted text.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(TimePickerDisplayType.SingleDropDownList)]
		[Description("Gets or sets how the combination of controls will be displayed.")]
		[ClientAccessible]
		[NotifyParentProperty(true)]
		public TimePickerDisplayType DisplayType
		{
			get
			{
				object displayType = ViewState["DisplayType"];
				return displayType != null ? (TimePickerDisplayType)displayType : TimePickerDisplayType.SingleDropDownList;
			}
			set { ViewState["DisplayType"] = value; ChildControlsCreated = false; }
		}

		/// <summary>
		/// Returns false as soon as any WebControl ancestor is disabled. The walk stops at the
		/// first parent that is not a WebControl, so disabled controls above that point are not
		/// seen.
		/// </summary>
		[Description("Gets or sets a value indicating whether the TimePicker is enabled.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public override bool Enabled
		{
			get
			{
				for (WebControl c = Parent as WebControl; c != null; c = c.Parent as WebControl)
					if (!c.Enabled) return false;
				return base.Enabled;
			}
			set { base.Enabled = value; }
		}

		/// <summary>
		/// Maps the "t" specifier to FormatInfo.ShortTimePattern and "T" to LongTimePattern; any
		/// other TimeFormat is used as written. For example, "t" under en-US gives "h:mm tt". Each
		/// read also stores the result in oldExpandedTimeFormat, so reading it changes what
		/// ChildControlStructureChanged sees.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("h:mm tt")]
		[ClientAccessible]
		public string ExpandedTimeFormat
		{
			get 
			{
				string expandedTimeFormat;
				string currentTimeFormat = TimeFormat;
				if ( currentTimeFormat != null ) {
					if ( currentTimeFormat == "t" || currentTimeFormat == "T") {
						if ( currentTimeFormat == "T" )	expandedTimeFormat = FormatInfo.LongTimePattern;
						else expandedTimeFormat = FormatInfo.ShortTimePattern;
					}
					else	expandedTimeFormat = TimeFormat;
				}
				else	expandedTimeFormat = TimeFormat;

				oldExpandedTimeFormat = expandedTimeFormat;
				return expandedTimeFormat;
			}
		}

		/// <summary>
		/// The culture used both to format SelectedTimeFormatted and to parse string input in
		/// SelectedValue.
		/// </summary>
		[Browsable(false)]
		public DateTimeFormatInfo FormatInfo
		{
			get
			{
				if (useParsingCulture && ParsingCulture != null)
				{
					return ParsingCulture.DateTimeFormat;
				}
				else
				{
					return Thread.CurrentThread.CurrentCulture.DateTimeFormat;
				}
			}
		}

		/// <summary>
		/// The default of -1 is sent to the client only when changed. The server side only copies
		/// it into the script here.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the increment of the Hours.")]
		[DefaultValue(-1)]
		[ClientAccessible]
		public int HourIncrement
		{
			get
			{
				object hourIncr = ViewState["HourIncrement"];
				return hourIncr != null ? (int)hourIncr : -1;
			}
			set { ViewState["HourIncrement"] = value; }
		}

		/// <summary>
		/// Same lazy creation and view state tracking as DesignatorStyle.
		/// </summary>
		[Category("Style")]
		[Description("")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Style HourStyle
		{
			get
			{
				if (hourStyle == null)
				{
					hourStyle = new Style();
					if (IsTrackingViewState)
					{
						((IStateManager)hourStyle).TrackViewState();
					}

				}

				return hourStyle;
			}
		}

		/// <summary>
		/// Within the comparison, oldExpandedTimeFormat is read first and then the
		/// ExpandedTimeFormat getter overwrites it. A format change, for example TimeFormat going
		/// from "t" to "HH:mm", is therefore reported once, and later reads return false until the
		/// pattern changes again.
		/// </summary>
		internal bool ChildControlStructureChanged
		{
			get
			{
				if (oldExpandedTimeFormat != null && oldExpandedTimeFormat != ExpandedTimeFormat)
				{
					return true;
				}
				else if (childControlStructureChanged)
				{
					childControlStructureChanged = false;
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Merged into every child input's style by MergeWithInputStyle, after the style for that
		/// time part.
		/// </summary>
		[Category("Style")]
		[Description("")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Style InputStyle
		{
			get
			{
				if (inputStyle == null)
				{
					inputStyle = new Style();
					if (IsTrackingViewState)
					{
						((IStateManager)inputStyle).TrackViewState();
					}
				}

				return inputStyle;
			}
		}

		/// <summary>
		/// True only when SelectedTime is MinValue. The SelectedTime getter never clamps MinValue,
		/// so a cleared picker stays null whatever MinimumTime is.
		/// </summary>
		[Browsable(false)]
		public bool IsNull { get { return (SelectedTime == TimeSpan.MinValue); } }

		[Browsable(false)]
		public bool IsTime { get { return isTime; } }

		/// <summary>
		/// Created empty on first access.
		/// </summary>
		[Category("Data")]
		[Description("")]
		[MergableProperty(false)]
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		[Editor("System.Web.UI.Design.WebControls.ListItemsCollectionEditor,System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		[DefaultValue(null)]
		public ListItemCollection Items
		{
			get
			{
				if (items == null)
				{
					items = new ListItemCollection();
				}

				return items;
			}
		}

		/// <summary>
		/// Used only when RenderJavaScript is File, appended to ResourcePath.
		/// </summary>
		[Description("Gets or sets the name of the required TimePicker JavaScript file.")]
		[DefaultValue("timepicker.js")]
		[Category("Misc")]
		public string JavaScriptFileName
		{
			get
			{
				object javaScriptFileName = ViewState["JavaScriptFileName"];
				return javaScriptFileName != null ? (string)javaScriptFileName : "timepicker.js";
			}
			set { ViewState["JavaScriptFileName"] = value; }
		}

		/// <summary>
		/// MaxValue, the default, means no upper bound and is not sent to the client. Assigning a
		/// value forces the children to be rebuilt and clamps what the SelectedTime getter returns.
		/// </summary>
		[Bindable(true)]
		[Description("Gets or sets the maximum time of the TimePicker. Accepts and Returns a TimeSpan object. Only applies when DisplayType is SingleDropDownList")]
		[ClientAccessible]
		public TimeSpan MaximumTime
		{
			get
			{
				object maximumTime = ViewState["MaximumTime"];
				return maximumTime != null ? (TimeSpan)maximumTime : TimeSpan.MaxValue;
			}
			set { ViewState["MaximumTime"] = value; ChildControlsCreated = false; }
		}

		/// <summary>
		/// MinValue, the default, means no lower bound. A set value raises any non-null
		/// SelectedTime below it up to this minimum.
		/// </summary>
		[Bindable(true)]
		[Description("Gets or sets the minimum time of the TimePicker. Accepts and Returns a TimeSpan object. Only applies when DisplayType is SingleDropDownList")]
		[ClientAccessible]
		public TimeSpan MinimumTime
		{
			get
			{
				object minimumTime = ViewState["MinimumTime"];
				return minimumTime != null ? (TimeSpan)minimumTime : TimeSpan.MinValue;
			}
			set { ViewState["MinimumTime"] = value; ChildControlsCreated = false; }
		}

		[Category("Appearance")]
		[Description("Gets or sets the increment of the Minutes.")]
		[DefaultValue(-1)]
		[ClientAccessible]
		public int MinuteIncrement
		{
			get
			{
				object minuteIncr = ViewState["MinuteIncrement"];
				return minuteIncr != null ? (int)minuteIncr : -1;
			}
			set { ViewState["MinuteIncrement"] = value; }
		}

		/// <summary>
		/// Same lazy creation and view state tracking as DesignatorStyle.
		/// </summary>
		[Category("Style")]
		[Description("")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Style MinuteStyle
		{
			get
			{
				if (minuteStyle == null)
				{
					minuteStyle = new Style();
					if (IsTrackingViewState)
					{
						((IStateManager)minuteStyle).TrackViewState();
					}
				}

				return minuteStyle;
			}
		}

		/// <summary>
		/// Written to the client script as "nullable:false" only when turned off.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Determines whether TimePicker can accept/return a null value. If false and the DisplayType is SingleDropDownList or MultipleDropDownList, no blank row will be created. Default value is true.")]
		[ClientAccessible]
		public bool Nullable
		{
			get
			{
				object nullable = ViewState["Nullable"];
				return nullable != null ? (bool)nullable : true;
			}
			set { ViewState["Nullable"] = value; }
		}

		/// <summary>
		/// The default "{0}" matches the declared DefaultValue, so it is sent to the client only
		/// when changed.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("{0}")]
		[ClientAccessible]
		public string NullTimeText
		{
			get
			{
				object nullTimeText = ViewState["NullTimeText"];
				return nullTimeText != null ? (string)nullTimeText : "{0}";
			}
			set { ViewState["NullTimeText"] = value; }
		}

		/// <summary>
		/// Sent inside the events object as selectionChanged when non-empty. The value is written
		/// as a quoted string, not as a function reference.
		/// </summary>
		[Description("Name of the custom JavaScript event handler which is executed after the SelectedTime is changed.")]
		[ClientAccessible]
		[Category("Client Behavior")]
		public string OnClientSelectionChanged
		{
			get
			{
				object selectionChange = ViewState["OnClientSelectionChanged"];
				return selectionChange != null ? (string)selectionChange : string.Empty;
			}
			set { ViewState["OnClientSelectionChanged"] = value; }
		}

		/// <summary>
		/// Kept in view state as a CultureInfo. FormatInfo only uses it until LoadPostData has run.
		/// </summary>
		private CultureInfo ParsingCulture
		{
			get
			{
				object culture = ViewState["ParsingCulture"];
				return culture != null ? (CultureInfo)culture : null;
			}
			set { ViewState["ParsingCulture"] = value; }
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		[ClientAccessible]
		[Description("Gets or sets a value indicating whether TextBox is readonly. ReadOnly does not apply to DropDownList controls.")]
		public bool ReadOnly
		{
			get { object readOnly = ViewState["ReadOnly"]; return readOnly != null ? (bool)readOnly : false; }
			set { ViewState["ReadOnly"] = value; }
		}

		/// <summary>
		/// Picks which branch RegisterScripts takes. The default, Embedded, needs no files on disk.
		/// </summary>
		[Category("Misc")]
		[DefaultValue(ResourceLocationType.Embedded)]
		public ResourceLocationType RenderJavaScript
		{
			get
			{
				object renderJS = ViewState["RenderJavaScript"];
				return renderJS != null ? (ResourceLocationType)renderJS : ResourceLocationType.Embedded;
			}
			set { ViewState["RenderJavaScript"] = value; }
		}

		/// <summary>
		/// Prefix for the File mode script URLs. It is passed through ResolveUrl, so "~/" paths are
		/// allowed.
		/// </summary>
		[Description("Gets or sets prefix of the Url path for each required resource. These files are intially located in the aspnet_client directory.")]
		[DefaultValue("/aspnet_client/basicframe_webcontrols_basicdatepicker/1_4_0/")]
		public string ResourcePath
		{
			get
			{
				object resPath = ViewState["ResourcePath"];
				return resPath != null ? (string)resPath : "/aspnet_client/basicframe_webcontrols_basicdatepicker/1_4_0/";
			}
			set { ViewState["ResourcePath"] = value; }
		}

		[Category("Appearance")]
		[Description("Gets or sets the increment of the Seconds.")]
		[DefaultValue(-1)]
		[ClientAccessible]
		public int SecondIncrement
		{
			get
			{
				object secIncr = ViewState["SecondIncrement"];
				return secIncr != null ? (int)secIncr : -1;
			}
			set { ViewState["SecondIncrement"] = value; }
		}

		/// <summary>
		/// Same lazy creation and view state tracking as DesignatorStyle.
		/// </summary>
		[Category("Style")]
		[Description("")]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public Style SecondStyle
		{
			get
			{
				if (secondStyle == null)
				{
					secondStyle = new Style();
					if (IsTrackingViewState)
					{
						((IStateManager)secondStyle).TrackViewState();
					}
				}

				return secondStyle;
			}
		}

		/// <summary>
		/// Clamping happens only on read, and the stored view state value is left as assigned. With
		/// MinimumTime 8:00 and MaximumTime 17:00, a stored 7:00 reads as 8:00, 18:00 reads as
		/// 17:00, and MinValue reads as MinValue. The setter stores the value unchanged and sets
		/// isTime to true.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[Description("Gets or sets the selected time of the TimePicker. Accepts and Returns a TimeSpan object.")]
		public TimeSpan SelectedTime
		{
			get
			{
				object selectedTime = ViewState["SelectedTime"];
				TimeSpan noLimitSelectedTime = (selectedTime == null) ? TimeSpan.MinValue : (TimeSpan)selectedTime;

				//applies the MinimumTime and MaximumTime limits
				if (noLimitSelectedTime != TimeSpan.MinValue && noLimitSelectedTime < MinimumTime)
				{
					return MinimumTime;
				}
				else if (noLimitSelectedTime <= MaximumTime)
				{
					return noLimitSelectedTime;
				}
				else
				{
					return MaximumTime;
				}
			}
			set { ViewState["SelectedTime"] = value; isTime = true; }
		}

		[Browsable(false)]
		[Description("Gets the formatted SelectedTime as string based on the TimeFormat.")]
		public string SelectedTimeFormatted
		{
			get
			{
				if (!IsNull)
				{
					// The TimeSpan's ticks become a DateTime on the first day of year 1, so only
					// the time of day appears in the output. For example, 13:05 with "h:mm tt"
					// under en-US gives "1:05 PM", and a span of 1 day 2 hours shows as "2:00 AM".
					DateTime dt = new DateTime(SelectedTime.Ticks);
					return dt.ToString(ExpandedTimeFormat, FormatInfo);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Reading returns a boxed TimeSpan, or null when IsNull. Writing accepts a TimeSpan, a
		/// DateTime (only its TimeOfDay is kept), null or DBNull (cleared), or anything else
		/// through its ToString text. Any exception while converting clears the value instead of
		/// propagating.
		/// </summary>
		[Description("Gets or Sets the SelectedTime property by accepting any Object and will return null if IsNull = true. Best used when Data Binding to a DataBase when a null or System.DBNull value may be returned.")]
		[Browsable(false)]
		[Bindable(true)]
		public object SelectedValue
		{
			get
			{
				if (IsNull)
				{
					return null;
				}
				else
				{
					return SelectedTime;
				}
			}
			set
			{
				try
				{
					//TimeSpan
					if (value is TimeSpan)
					{
						SelectedTime = (TimeSpan)value;
					}
					//DateTime
					else if (value is DateTime)
					{
						DateTime tempDT = (DateTime)value;
						SelectedTime = tempDT.TimeOfDay;
					}
					//NULL or DBNull
					else if (value == null || value is DBNull)
					{
						SelectedTime = TimeSpan.MinValue;
					}
					//string
					else
					{
						try
						{
							// Tries the exact expanded pattern first. For example, "9:30 AM" with
							// "h:mm tt" parses to 09:30.
							DateTime tempDT = DateTime.ParseExact(value.ToString(), ExpandedTimeFormat, FormatInfo);
							SelectedTime = tempDT.TimeOfDay;
						}
						catch (FormatException)
						{
							// Falls back to TimeSpan syntax, so "09:30:00" gives 9:30, but a plain
							// number such as 5 gives five days. If this also fails, the outer
							// catch clears the value.
							SelectedTime = TimeSpan.Parse(value.ToString());
						}
					}
				}
				catch
				{
					SelectedTime = TimeSpan.MinValue;
				}
			}
		}

		/// <summary>
		/// "t" and "T" stand for the culture's short and long time patterns through
		/// ExpandedTimeFormat; any other string is a custom DateTime pattern. Changing it makes
		/// ChildControlStructureChanged report a change.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets the time format. Uses .NET DateTime format specifiers. t = ShortTime, T = LongTime")]
		[DefaultValue("t")]
		[NotifyParentProperty(true)]
		public string TimeFormat
		{
			get
			{
				object dateFormat = ViewState["TimeFormat"];
				return dateFormat != null ? (string)dateFormat : "t";
			}
			set { ViewState["TimeFormat"] = value; }
		}

		/// <summary>
		/// Used only in File mode, appended to ResourcePath. Embedded and Inline modes always use
		/// the built-in time.js resource.
		/// </summary>
		[Description("Gets or sets the name of the required Datejs Time JavaScript file.")]
		[DefaultValue("time.js")]
		[Category("Misc")]
		public string TimeLibraryFileName
		{
			get
			{
				object timeLibFile = ViewState["TimeLibraryFileName"];
				return timeLibFile != null ? (string)timeLibFile : "time.js";
			}
			set { ViewState["TimeLibraryFileName"] = value; }
		}

		#endregion
	}
}
