/*
 * Defines a voting view whose bindable properties decide which of its XAML-declared elements are
 * shown. Six option texts flow through UpdateOptionTextUI, which shows or hides each option row
 * and sets its button label. The boolean flags toggle the result-error stack, thank-you label,
 * check-in success label, vote buttons and check-in label from their change callbacks. The
 * constructor must run InitializeComponent first, because the callbacks and the initial sync touch
 * the named elements it creates. It then installs templates for the answer list, header, results
 * and status messages; the status layout is built in code, with bindings and triggers against an
 * element named "View".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Controls
{
	public partial class VoteControl : ContentView
	{
		/// <summary>
		/// Stored with a two-way default binding and no change callback, so setting it only updates
		/// the stored value; the same holds for CheckInButton below.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(propertyName: nameof(Command), returnType: typeof(Command), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);
		public static readonly BindableProperty CheckInButtonProperty = BindableProperty.Create(propertyName: nameof(CheckInButton), returnType: typeof(Button), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);

		public Xamarin.Forms.Command Command
		{
			get { return (Xamarin.Forms.Command)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		public Button CheckInButton
		{
			get { return (Button)GetValue(CheckInButtonProperty); }
			set { SetValue(CheckInButtonProperty, value); }
		}
		/// <summary>
		/// The callback's second parameter is the old value and is ignored. Only the new text is
		/// passed on, with the option's number as a string key. Bindable properties raise this
		/// callback only when the value actually changes, so assigning the same text twice does
		/// nothing.
		/// </summary>
		public static readonly BindableProperty VoteOption1Property = BindableProperty.Create(propertyName: nameof(VoteOption1), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("1", (string)newValue);
		});

		public string VoteOption1
		{
			get { return (string)GetValue(VoteOption1Property); }
			set { SetValue(VoteOption1Property, value); }
		}
		public static readonly BindableProperty VoteOption2Property = BindableProperty.Create(propertyName: nameof(VoteOption2), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("2", (string)newValue);
		});

		public string VoteOption2
		{
			get { return (string)GetValue(VoteOption2Property); }
			set { SetValue(VoteOption2Property, value); }
		}
		public static readonly BindableProperty VoteOption3Property = BindableProperty.Create(propertyName: nameof(VoteOption3), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("3", (string)newValue);
		});

		public string VoteOption3
		{
			get { return (string)GetValue(VoteOption3Property); }
			set { SetValue(VoteOption3Property, value); }
		}
		public static readonly BindableProperty VoteOption4Property = BindableProperty.Create(propertyName: nameof(VoteOption4), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("4", (string)newValue);
		});

		public string VoteOption4
		{
			get { return (string)GetValue(VoteOption4Property); }
			set { SetValue(VoteOption4Property, value); }
		}
		public static readonly BindableProperty VoteOption5Property = BindableProperty.Create(propertyName: nameof(VoteOption5), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("5", (string)newValue);
		});

		public string VoteOption5
		{
			get { return (string)GetValue(VoteOption5Property); }
			set { SetValue(VoteOption5Property, value); }
		}
		public static readonly BindableProperty VoteOption6Property = BindableProperty.Create(propertyName: nameof(VoteOption6), returnType: typeof(string), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UpdateOptionTextUI("6", (string)newValue);
		});

		public string VoteOption6
		{
			get { return (string)GetValue(VoteOption6Property); }
			set { SetValue(VoteOption6Property, value); }
		}

		/// <summary>
		/// Has no change callback; the status layout's waiting label reads an IsWaitingForResult
		/// path on the "View" element through a binding instead.
		/// </summary>
		public static readonly BindableProperty IsWaitingForResultProperty = BindableProperty.Create(propertyName: nameof(IsWaitingForResult), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);

		public bool IsWaitingForResult
		{
			get { return (bool)GetValue(IsWaitingForResultProperty); }
			set { SetValue(IsWaitingForResultProperty, value); }
		}

		/// <summary>
		/// This flag and the ones below copy their new value straight onto one named element's
		/// IsVisible, so true shows that element and false hides it.
		/// </summary>
		public static readonly BindableProperty IsResultDownloadErrorProperty = BindableProperty.Create(propertyName: nameof(IsResultDownloadError), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UI_Stack_ResultError.IsVisible = (bool)newValue;
		});

		public bool IsResultDownloadError
		{
			get { return (bool)GetValue(IsResultDownloadErrorProperty); }
			set { SetValue(IsResultDownloadErrorProperty, value); }
		}

		public static readonly BindableProperty IsVoteSuccessProperty = BindableProperty.Create(propertyName: nameof(IsVoteSuccess), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UI_ThankYouForVoteLabel.IsVisible = (bool)newValue;
		});

		public bool IsVoteSuccess
		{
			get { return (bool)GetValue(IsVoteSuccessProperty); }
			set { SetValue(IsVoteSuccessProperty, value); }
		}

		public static readonly BindableProperty IsCheckInSuccessProperty = BindableProperty.Create(propertyName: nameof(IsCheckInSuccess), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{

			((VoteControl)bindable).UI_Label_CheckInSuccess.IsVisible = (bool)newValue;
		});

		public bool IsCheckInSuccess
		{
			get { return (bool)GetValue(IsCheckInSuccessProperty); }
			set { SetValue(IsCheckInSuccessProperty, value); }
		}

		/// <summary>
		/// The status layout's thank-you trigger tests a VoteData.ShowResultType path on the "View"
		/// element, not this property directly.
		/// </summary>
		public static readonly BindableProperty ShowResultTypeProperty = BindableProperty.Create(propertyName: nameof(ShowResultType), returnType: typeof(int), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);

		public int ShowResultType
		{
			get { return (int)GetValue(ShowResultTypeProperty); }
			set { SetValue(ShowResultTypeProperty, value); }
		}

		public static readonly BindableProperty HasWinnerOptionProperty = BindableProperty.Create(propertyName: nameof(HasWinnerOption), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);

		public bool HasWinnerOption
		{
			get { return (bool)GetValue(HasWinnerOptionProperty); }
			set { SetValue(HasWinnerOptionProperty, value); }
		}

		/// <summary>
		/// Hides or shows the whole stack of vote buttons at once, independent of each option row's
		/// own visibility.
		/// </summary>
		public static readonly BindableProperty IsVoteOpenProperty = BindableProperty.Create(propertyName: nameof(IsVoteOpen), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).UI_Buttons_StackLayout.IsVisible = (bool)newValue;
		});

		public bool IsVoteOpen
		{
			get { return (bool)GetValue(IsVoteOpenProperty); }
			set { SetValue(IsVoteOpenProperty, value); }
		}

		public static readonly BindableProperty IsCheckInOpenProperty = BindableProperty.Create(propertyName: nameof(IsCheckInOpen), returnType: typeof(bool), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) =>
		{
			((VoteControl)bindable).CheckInLabel.IsVisible = (bool)newValue;
		});

		public bool IsCheckInOpen
		{
			get { return (bool)GetValue(IsCheckInOpenProperty); }
			set { SetValue(IsCheckInOpenProperty, value); }
		}

		/// <summary>
		/// Unlike the flags above, it uses a one-way default binding and has no change callback;
		/// the same holds for BarColorInteger.
		/// </summary>
		public static readonly BindableProperty OptionPercentProperty = BindableProperty.Create(propertyName: nameof(OptionPercent), returnType: typeof(int), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.OneWay);

		public int OptionPercent
		{
			get
			{
				return (int)GetValue(OptionPercentProperty);
			}
			set
			{
				SetValue(OptionPercentProperty, value);
			}
		}

		public static readonly BindableProperty BarColorIntegerProperty = BindableProperty.Create(propertyName: nameof(BarColorInteger), returnType: typeof(int), declaringType: typeof(VoteControl), defaultBindingMode: BindingMode.OneWay);

		public int BarColorInteger
		{
			get
			{
				return (int)GetValue(BarColorIntegerProperty);
			}
			set
			{
				SetValue(BarColorIntegerProperty, value);
			}
		}

		public VoteControl()
		{
			InitializeComponent();
			// The bindable defaults are still null here, so each call receives "" and every option
			// row starts hidden. A row reappears only when a binding later sets nonempty text.
			UpdateOptionTextUI("1", VoteOption1 != null ? VoteOption1 : "");
			UpdateOptionTextUI("2", VoteOption2 != null ? VoteOption2 : "");
			UpdateOptionTextUI("3", VoteOption3 != null ? VoteOption3 : "");
			UpdateOptionTextUI("4", VoteOption4 != null ? VoteOption4 : "");
			UpdateOptionTextUI("5", VoteOption5 != null ? VoteOption5 : "");
			UpdateOptionTextUI("6", VoteOption6 != null ? VoteOption6 : "");

			//Set UI parts visibility default value according to the property value
			UI_Stack_ResultError.IsVisible = IsResultDownloadError;

			// A bindable bool defaults to false when no default is given.
			UI_Label_CheckInSuccess.IsVisible = IsCheckInSuccess;


			//HACK: Default param value in property gets overriden, set from view
			IsWaitingForResult = false;

			// Handlers are attached once, here in the constructor. Each template is a factory that
			// runs again every time its content is created.
			ListView.ItemTemplate = CreateAnswerItemTemplate();
			ListView.ItemTapped += OnItemTapped;
			ListView.ItemSelected += OnItemSelected;
			HeaderView.ContentTemplate = CreateQuestionHeaderTemplate();
			// Each results cell gets a new ResultCellTemplate that holds a reference to this
			// control.
			ResultsView.ItemTemplate = new DataTemplate(() => new ResultCellTemplate(this).LoadDataTemplate());
			StatusMessagesView.ContentTemplate = CreateStatusMessagesTemplate();
		}

		/// <summary>
		/// Updates the option text user interface.
		/// </summary>
		/// <param name="optionNumber">Option number.</param>
		/// <param name="optionTextValue">Option text value.</param>
		private void UpdateOptionTextUI(string optionNumber, string optionTextValue)
		{
			//Set visibility on option buttons and update button text
			switch (optionNumber)
			{
				// Option 1 depends only on its own text. "Yes" shows the row with that label,
				// while null or "" hides it and leaves the old label text in place.
				case "1":
					if (!string.IsNullOrEmpty(optionTextValue))
					{
						UI_Stack_Vote_Option1.IsVisible = true;
						UI_VoteButton1Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option1.IsVisible = false;
					}
					break;
				case "2":
					// Options 2 to 6 also require the previous option to differ from "". With
					// VoteOption1 = "" and VoteOption2 = "No", row 2 stays hidden. A null previous
					// option passes, since null != "". The check runs only when this option's own
					// text changes, so a later edit to the previous option does not recompute this
					// row.
					if (!string.IsNullOrEmpty(optionTextValue) && VoteOption1 != "")
					{
						UI_Stack_Vote_Option2.IsVisible = true;
						UI_VoteButton2Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option2.IsVisible = false;
					}
					break;
				case "3":
					if (!string.IsNullOrEmpty(optionTextValue) && VoteOption2 != "")
					{
						UI_Stack_Vote_Option3.IsVisible = true;
						UI_VoteButton3Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option3.IsVisible = false;
					}
					break;
				case "4":
					if (!string.IsNullOrEmpty(optionTextValue) && VoteOption3 != "")
					{
						UI_Stack_Vote_Option4.IsVisible = true;
						UI_VoteButton4Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option4.IsVisible = false;
					}
					break;
				case "5":
					if (!string.IsNullOrEmpty(optionTextValue) && VoteOption4 != "")
					{
						UI_Stack_Vote_Option5.IsVisible = true;
						UI_VoteButton5Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option5.IsVisible = false;
					}
					break;
				case "6":
					if (!string.IsNullOrEmpty(optionTextValue) && VoteOption5 != "")
					{
						UI_Stack_Vote_Option6.IsVisible = true;
						UI_VoteButton6Label.Text = optionTextValue;
					}
					else
					{
						UI_Stack_Vote_Option6.IsVisible = false;
					}
					break;
				// An unknown key such as "7" changes nothing.
				default:
					break;
			}
		}

		/// <summary>
		/// Creates the template that shows the status messages below the vote.
		/// </summary>
		private DataTemplate CreateStatusMessagesTemplate()
		{
			// DataTemplate calls CreateStatusMessagesLayout each time content is created. Every
			// instance therefore gets its own labels, bindings and triggers, and repeats the
			// "View" lookup and the converter search.
			return new DataTemplate(CreateStatusMessagesLayout);
		}

		/// <summary>
		/// Builds the status messages: waiting for result, result error, waiting text, thanks for vote and check-in success.
		/// </summary>
		private View CreateStatusMessagesLayout()
		{
			// Every binding in this layout uses this looked-up element as its explicit source, so
			// the VoteData, AppDictionary and DesignConfig paths are resolved on it rather than on
			// the binding context.
			var view = this.FindByName<object>("View");
			// Null when no resource with this key exists; the color bindings then apply no
			// conversion.
			var textColorConverter = FindConverter("StringToColorConverter");

			var layout = new StackLayout { Padding = new Thickness(6, 0) };

			// Visible only while the source's IsWaitingForResult is true.
			var waitingForResultLabel = CreateStatusLabel(view, textColorConverter, "AppDictionary.Values[SecondScreenPage_WaitingForResultMessage]", true);
			waitingForResultLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWaitingForResult", source: view));
			layout.Children.Add(waitingForResultLabel);

			// Its visibility follows the source's IsResultDownloadError binding, apart from the
			// UI_Stack_ResultError element that the property's own callback toggles.
			var resultErrorLabel = CreateStatusLabel(view, textColorConverter, "AppDictionary.Values[SecondScreenPage_ResultErrorMessage]", true);
			resultErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsResultDownloadError", source: view));
			layout.Children.Add(resultErrorLabel);

			// Shown by default and hidden by the trigger only when IsVoteSuccess and IsVoteOpen
			// both read True. When either condition stops matching, the trigger's setter is undone
			// and the label returns to visible.
			var waitingTextLabel = CreateStatusLabel(view, textColorConverter, "VoteData.WaitingText", true);
			waitingTextLabel.IsVisible = true;
			var hideWaitingTextTrigger = new MultiTrigger(typeof(Label));
			hideWaitingTextTrigger.Conditions.Add(CreateCondition(view, "VoteData.IsVoteSuccess", "True"));
			hideWaitingTextTrigger.Conditions.Add(CreateCondition(view, "VoteData.IsVoteOpen", "True"));
			hideWaitingTextTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			waitingTextLabel.Triggers.Add(hideWaitingTextTrigger);
			layout.Children.Add(waitingTextLabel);

			// Inverse of the waiting text: hidden by default and shown only when vote success,
			// vote open and a ShowResultType of "0" all hold. With ShowResultType 1, a successful
			// open vote hides the waiting text and shows no thanks either.
			var thanksForVoteLabel = CreateStatusLabel(view, textColorConverter, "AppDictionary.Values[SecondScreenPage_ThanksForVoteMessage]", true);
			thanksForVoteLabel.IsVisible = false;
			var showThanksTrigger = new MultiTrigger(typeof(Label));
			showThanksTrigger.Conditions.Add(CreateCondition(view, "VoteData.IsVoteSuccess", "True"));
			showThanksTrigger.Conditions.Add(CreateCondition(view, "VoteData.IsVoteOpen", "True"));
			showThanksTrigger.Conditions.Add(CreateCondition(view, "VoteData.ShowResultType", "0"));
			showThanksTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			thanksForVoteLabel.Triggers.Add(showThanksTrigger);
			layout.Children.Add(thanksForVoteLabel);

			// Passes false for smallFont, so this label keeps the default size. Its second
			// condition binds IsCheckInSuccess directly on the source element, not under VoteData.
			var checkInSuccessLabel = CreateStatusLabel(view, textColorConverter, "AppDictionary.Values[SecondScreenPage_CheckInSuccessMessage]", false);
			checkInSuccessLabel.IsVisible = false;
			var showCheckInSuccessTrigger = new MultiTrigger(typeof(Label));
			showCheckInSuccessTrigger.Conditions.Add(CreateCondition(view, "VoteData.IsCheckInOpen", "True"));
			showCheckInSuccessTrigger.Conditions.Add(CreateCondition(view, "IsCheckInSuccess", "True"));
			showCheckInSuccessTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			checkInSuccessLabel.Triggers.Add(showCheckInSuccessTrigger);
			layout.Children.Add(checkInSuccessLabel);

			return layout;
		}

		/// <summary>
		/// Centers the text and binds it to textPath on the given source. It binds the text color
		/// through the converter from DesignConfig.AppDesign.TextColor, and only smallFont true
		/// applies the platform's small named font size.
		/// </summary>
		private static Label CreateStatusLabel(object view, IValueConverter textColorConverter, string textPath, bool smallFont)
		{
			var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
			label.SetBinding(Label.TextProperty, new Binding(textPath, source: view));
			if (smallFont)
			{
				label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			}
			label.SetBinding(Label.TextColorProperty, new Binding("DesignConfig.AppDesign.TextColor", converter: textColorConverter, source: view));
			return label;
		}

		/// <summary>
		/// Pairs a binding to path on the source with the expected value; a MultiTrigger applies
		/// its setters only while every such condition matches.
		/// </summary>
		private static BindingCondition CreateCondition(object view, string path, string value)
		{
			return new BindingCondition { Binding = new Binding(path, source: view), Value = value };
		}

		/// <summary>
		/// Looks in this control's own Resources first, so a local entry overrides an
		/// application-wide one with the same key. Returns null when neither dictionary has the key
		/// or the entry is not an IValueConverter. A local entry that is not a converter ends the
		/// search without checking application resources, because the as cast yields null there
		/// instead of throwing.
		/// </summary>
		private IValueConverter FindConverter(string key)
		{
			object converter;
			if (Resources != null && Resources.TryGetValue(key, out converter))
			{
				return converter as IValueConverter;
			}
			// Application.Current and its Resources are each checked for null before the lookup.
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out converter))
			{
				return converter as IValueConverter;
			}
			return null;
		}
	}
}
