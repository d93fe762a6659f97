/*
 * Holds the state and commands behind a territory master map screen: paper size, orientation and
 * quality, boundary styling, overlay toggles, and the modes for drawing shapes, editing labels and
 * moving the hall marker. Settings-backed properties read and write congregationData.Settings
 * directly, so changes land there at once. The map itself is never touched here; instead the view
 * assigns the public Action members (layout, boundary, labels, save), and the setters and commands
 * invoke them after raising property-change notifications. The four mode flags feed
 * IsPerformingMapFunctions, which gates most CanExecute checks. Each flag change calls
 * RaiseMapFunctionStateChanged so the derived properties are re-read.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using ThinkGeo.Core;
namespace PublicSpeakerSharing;

internal sealed class TerritoryMasterMapViewModel : ObservableObject
{
	/// <summary>
	/// Shared source of settings, territory data, access rights and program status. Almost every
	/// property and command reads through it, so it must be non-null for them to work.
	/// </summary>
	private readonly CongregationDataViewModel congregationData;

	private bool isMapLoading;

	private bool showPublisherAddresses;

	private bool isDrawingShape;

	private bool isEditingShape;

	private bool isAddingEditingLabels;

	private bool isEditingKingdomHallMarker;

	private TerritoryLabel selectedTerritoryLabel;

	/// <summary>
	/// Each Action starts as an empty delegate, so invoking one before the view assigns a handler
	/// does nothing. The ?.Invoke calls also cover a handler later set to null.
	/// </summary>
	public Action MapLayoutChanged = delegate
	{
	};

	public Action TerritoryBoundaryChanged = delegate
	{
	};

	public Action BoundaryImported = delegate
	{
	};

	public Action OverallBoundaryChanged = delegate
	{
	};

	public Action BoundaryDeleted = delegate
	{
	};

	private Action createLabelsLayer = delegate
	{
	};

	private Action updateShowKingdomHall = delegate
	{
	};

	private Action updateShowPublisherAddresses = delegate
	{
	};

	public Action<string> SaveFileSelected = delegate
	{
	};

	/// <summary>
	/// Starts empty rather than null, so bindings can enumerate it before any selection is made.
	/// </summary>
	private ObservableCollection<TerritoryCategory> selectedTerritoryCategories = new ObservableCollection<TerritoryCategory>();

	/// <summary>
	/// The hall marker is shown by default; the other flags start false.
	/// </summary>
	private bool showKingdomHall = true;

	public Action CreateLabelsLayer
	{
		get
		{
			return createLabelsLayer;
		}
		set
		{
			createLabelsLayer = value;
		}
	}

	public Action UpdateShowKingdomHall
	{
		get
		{
			return updateShowKingdomHall;
		}
		set
		{
			updateShowKingdomHall = value;
		}
	}

	public Action UpdateShowPublisherAddresses
	{
		get
		{
			return updateShowPublisherAddresses;
		}
		set
		{
			updateShowPublisherAddresses = value;
		}
	}

	public bool IsMapLoading
	{
		get
		{
			return isMapLoading;
		}
		set
		{
			if (isMapLoading != value)
			{
				isMapLoading = value;
				// Notifies only on a real change, so bindings are not refreshed for repeated
				// writes of the same value.
				RaisePropertyChanged(StringResolver.GetString(-280710778));
			}
		}
	}

	public ObservableCollection<TerritoryCategory> SelectedTerritoryCategories
	{
		get
		{
			return selectedTerritoryCategories;
		}
		set
		{
			if (selectedTerritoryCategories != value)
			{
				selectedTerritoryCategories = value;
				RaisePropertyChanged(StringResolver.GetString(-280710765));
			}
		}
	}

    /// <summary>
    /// Edits the caller's list in place. Flags are tested in order selectAll, clearAll,
    /// removeAllEntry, and only the first true one acts; with none set nothing changes. Example:
    /// selected {A}, all {A, B}, selectAll → {A, B}; A is not added twice because of the Contains
    /// check.
    /// </summary>
    public void UpdateSelectedCategories(IList selectedCategories, System.Collections.IEnumerable allCategories, bool selectAll, bool clearAll, bool removeAllEntry)
    {
        if (selectAll)
        {
            // ToList takes a snapshot, so adding to selectedCategories while looping is fine even
            // if both arguments are the same list. Cast throws if any element is not a
            // TerritoryCategory.
            foreach (TerritoryCategory category in allCategories.Cast<TerritoryCategory>().ToList())
            {
                if (!selectedCategories.Contains(category))
                {
                    selectedCategories.Add(category);
                }
            }
        }
        else if (clearAll)
        {
            selectedCategories.Clear();
        }
        else if (removeAllEntry)
        {
            // Removes only the first entry whose ID is -1; any further entries with that ID stay.
            TerritoryCategory allEntry = selectedCategories.Cast<TerritoryCategory>().FirstOrDefault((Func<TerritoryCategory, bool>)((TerritoryCategory category) => category.ID == -1));
            if (allEntry != null)
            {
                selectedCategories.Remove(allEntry);
            }
        }
    }

	public int SelectedTerritoryMasterMapPaperSizeIndex
	{
		get
		{
			// The index is stored in the settings. The setter raises several dependent
			// notifications before MapLayoutChanged, so the view sees the new derived values when
			// it redraws.
			return congregationData.Settings.MasterMapPaperSize;
		}
		set
		{
			if (congregationData.Settings.MasterMapPaperSize != value)
			{
				congregationData.Settings.MasterMapPaperSize = value;
				RaisePropertyChanged(StringResolver.GetString(-280710659));
				RaisePropertyChanged(StringResolver.GetString(-280710878));
				RaisePropertyChanged(StringResolver.GetString(-280710892));
				RaisePropertyChanged(StringResolver.GetString(-280710803));
				RaisePropertyChanged(StringResolver.GetString(-280710845));
				MapLayoutChanged?.Invoke();
			}
		}
	}

	public PaperSize SelectedTerritoryMasterMapPaperSize
	{
		get
		{
			// Builds a fresh list on every read and returns the entry matching both the stored
			// size index and quality, or null if no such pair exists. The properties below call
			// this getter repeatedly.
			return LookupViewModel.BuildPaperSizes().FirstOrDefault(MatchesSelectedPaperSize);
		}
	}

	public int SelectedPaperSizePixels
	{
		get
		{
			if (SelectedTerritoryMasterMapPaperSize != null)
			{
				// Example: a paper size of 1000 × 800 pixels gives 800000. With no match, 0.
				return SelectedTerritoryMasterMapPaperSize.WidthPixels * SelectedTerritoryMasterMapPaperSize.HeightPixels;
			}
			return 0;
		}
	}

	public int SelectedPaperSizeWidth
	{
		get
		{
			if (SelectedTerritoryMasterMapPaperSize != null)
			{
				return SelectedTerritoryMasterMapPaperSize.WidthPixels;
			}
			return 0;
		}
	}

	public int SelectedTerritoryMasterMapPaperOrientationIndex
	{
		get
		{
			return congregationData.Settings.MasterMapPaperOrientation;
		}
		set
		{
			if (congregationData.Settings.MasterMapPaperOrientation != value)
			{
				congregationData.Settings.MasterMapPaperOrientation = value;
				RaisePropertyChanged(StringResolver.GetString(-280711002));
				RaisePropertyChanged(StringResolver.GetString(-280711012));
				RaisePropertyChanged(StringResolver.GetString(-280710892));
				MapLayoutChanged?.Invoke();
			}
		}
	}

	/// <summary>
	/// The stored int is cast with no range check, so an out-of-range setting yields an enum value
	/// with no named member.
	/// </summary>
	public PaperOrientationType SelectedTerritoryMasterMapPaperOrientation => (PaperOrientationType)SelectedTerritoryMasterMapPaperOrientationIndex;

	public int SelectedTerritoryMasterMapQualityTypeIndex
	{
		get
		{
			return congregationData.Settings.MasterMapQualityType;
		}
		set
		{
			if (congregationData.Settings.MasterMapQualityType != value)
			{
				congregationData.Settings.MasterMapQualityType = value;
				RaisePropertyChanged(StringResolver.GetString(-280710961));
				RaisePropertyChanged(StringResolver.GetString(-280711106));
				RaisePropertyChanged(StringResolver.GetString(-280710878));
				RaisePropertyChanged(StringResolver.GetString(-280710892));
				MapLayoutChanged?.Invoke();
			}
		}
	}

	public TerritoryMasterMapQualityTypes SelectedTerritoryMasterMapQualityType => (TerritoryMasterMapQualityTypes)SelectedTerritoryMasterMapQualityTypeIndex;

	/// <summary>
	/// Joins three display texts picked by index, with the same resolved separator between them.
	/// ElementAtOrDefault returns the default element instead of throwing when an index is outside
	/// its list.
	/// </summary>
	public string PaperDescription => congregationData.ProgramUI.TerritoryMasterMapPaperSizes.ElementAtOrDefault(SelectedTerritoryMasterMapPaperSizeIndex) + StringResolver.GetString(-280913476) + congregationData.ProgramUI.PaperOrientations.ElementAtOrDefault(SelectedTerritoryMasterMapPaperOrientationIndex) + StringResolver.GetString(-280913476) + congregationData.ProgramUI.TerritoryMasterMapQualityTypes.ElementAtOrDefault(SelectedTerritoryMasterMapQualityTypeIndex);

	public int OverallBoundaryThickness
	{
		get
		{
			return congregationData.Settings.MasterMapOverallBoundaryThickness;
		}
		set
		{
			if (congregationData.Settings.MasterMapOverallBoundaryThickness != value)
			{
				congregationData.Settings.MasterMapOverallBoundaryThickness = value;
				RaisePropertyChanged(StringResolver.GetString(-280711070));
				// Overall thickness uses its own callback. Territory thickness, opacity and font
				// size share TerritoryBoundaryChanged, and space around the boundary triggers a
				// full layout change.
				OverallBoundaryChanged?.Invoke();
			}
		}
	}

	public int TerritoryBoundaryThickness
	{
		get
		{
			return congregationData.Settings.MasterMapTerritoryBoundaryThickness;
		}
		set
		{
			if (congregationData.Settings.MasterMapTerritoryBoundaryThickness != value)
			{
				congregationData.Settings.MasterMapTerritoryBoundaryThickness = value;
				RaisePropertyChanged(StringResolver.GetString(-280711101));
				TerritoryBoundaryChanged?.Invoke();
			}
		}
	}

	public int TerritoryBoundaryOpacity
	{
		get
		{
			return congregationData.Settings.MasterMapTerritoryBoundaryOpacity;
		}
		set
		{
			if (congregationData.Settings.MasterMapTerritoryBoundaryOpacity != value)
			{
				congregationData.Settings.MasterMapTerritoryBoundaryOpacity = value;
				RaisePropertyChanged(StringResolver.GetString(-280710238));
				TerritoryBoundaryChanged?.Invoke();
			}
		}
	}

	public int TerritoryFontSize
	{
		get
		{
			return congregationData.Settings.MasterMapTerritoryFontSize;
		}
		set
		{
			if (congregationData.Settings.MasterMapTerritoryFontSize != value)
			{
				congregationData.Settings.MasterMapTerritoryFontSize = value;
				RaisePropertyChanged(StringResolver.GetString(-280710269));
				TerritoryBoundaryChanged?.Invoke();
			}
		}
	}

	public int SpaceAroundBoundary
	{
		get
		{
			return congregationData.Settings.MasterMapSpaceAroundBoundary;
		}
		set
		{
			if (congregationData.Settings.MasterMapSpaceAroundBoundary != value)
			{
				congregationData.Settings.MasterMapSpaceAroundBoundary = value;
				RaisePropertyChanged(StringResolver.GetString(-280710245));
				MapLayoutChanged?.Invoke();
			}
		}
	}

	public int MapScale
	{
		get
		{
			return congregationData.Settings.MasterMapMapScale;
		}
		set
		{
			if (congregationData.Settings.MasterMapMapScale != value)
			{
				congregationData.Settings.MasterMapMapScale = value;
				// Unlike its neighbours, MapScale raises no callback; only bound controls learn of
				// the change.
				RaisePropertyChanged(StringResolver.GetString(-280710147));
			}
		}
	}

	public bool ShowKingdomHall
	{
		get
		{
			return showKingdomHall;
		}
		set
		{
			if (showKingdomHall != value)
			{
				showKingdomHall = value;
				RaisePropertyChanged(StringResolver.GetString(-280710206));
				// The callback runs after the notification, so the handler reads the new value.
				UpdateShowKingdomHall?.Invoke();
			}
		}
	}

	public bool ShowPublisherAddresses
	{
		get
		{
			return showPublisherAddresses;
		}
		set
		{
			if (showPublisherAddresses != value)
			{
				showPublisherAddresses = value;
				RaisePropertyChanged(StringResolver.GetString(-280710184));
				UpdateShowPublisherAddresses?.Invoke();
			}
		}
	}

	public bool IsDrawingShape
	{
		get
		{
			return isDrawingShape;
		}
		set
		{
			if (isDrawingShape != value)
			{
				isDrawingShape = value;
				RaisePropertyChanged(StringResolver.GetString(-280710337));
				// Each mode flag re-notifies the derived Can* and IsPerforming properties, which
				// have no setters of their own and would otherwise stay stale in bindings.
				RaiseMapFunctionStateChanged();
			}
		}
	}

	public bool IsEditingShape
	{
		get
		{
			return isEditingShape;
		}
		set
		{
			if (isEditingShape != value)
			{
				isEditingShape = value;
				RaisePropertyChanged(StringResolver.GetString(-280710390));
				RaiseMapFunctionStateChanged();
			}
		}
	}

	public bool IsAddingEditingLabels
	{
		get
		{
			return isAddingEditingLabels;
		}
		set
		{
			if (isAddingEditingLabels != value)
			{
				isAddingEditingLabels = value;
				RaisePropertyChanged(StringResolver.GetString(-280710303));
				RaiseMapFunctionStateChanged();
			}
		}
	}

	public bool IsEditingKingdomHallMarker
	{
		get
		{
			return isEditingKingdomHallMarker;
		}
		set
		{
			if (isEditingKingdomHallMarker != value)
			{
				isEditingKingdomHallMarker = value;
				RaisePropertyChanged(StringResolver.GetString(-280710331));
				RaiseMapFunctionStateChanged();
			}
		}
	}

	public bool IsDrawingNewOrEditingShape
	{
		get
		{
			if (!IsDrawingShape)
			{
				return IsEditingShape;
			}
			return true;
		}
	}

	public bool IsPerformingMapFunctions
	{
		get
		{
			// True when any of the four modes is active.
			if (!IsDrawingShape && !IsEditingShape && !IsEditingKingdomHallMarker)
			{
				return IsAddingEditingLabels;
			}
			return true;
		}
	}

	public bool IsNotPerformingMapFunctions => !IsPerformingMapFunctions;

	public bool CanEditMap
	{
		get
		{
			// Editing requires both a non-expired program status and Edit access to territories.
			if (congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired)
			{
				return congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
			}
			return false;
		}
	}

	public bool CanEditBoundary
	{
		get
		{
			// Drawing or editing a shape does not block this; only the hall-marker and label modes
			// do.
			if (CanEditMap && !IsEditingKingdomHallMarker)
			{
				return !IsAddingEditingLabels;
			}
			return false;
		}
	}

	public bool CanFindAddress => !IsPerformingMapFunctions;

	public bool CanLocateKingdomHall
	{
		get
		{
			// True only when editing is allowed, no mode is active, and the hall lacks a full
			// coordinate pair. That covers a missing latitude, or a latitude present with a
			// missing longitude.
			if (CanEditMap && !IsPerformingMapFunctions)
			{
				if (congregationData.CongregationTerritory.KingdomHallLatitude.HasValue)
				{
					return !congregationData.CongregationTerritory.KingdomHallLongitude.HasValue;
				}
				return true;
			}
			return false;
		}
	}

	public bool CanMoveKingdomHall
	{
		get
		{
			if (CanEditMap)
			{
				return !IsPerformingMapFunctions;
			}
			return false;
		}
	}

	public bool CanEditLabels
	{
		get
		{
			if (CanEditMap)
			{
				return !IsPerformingMapFunctions;
			}
			return false;
		}
	}

	public TerritoryLabel SelectedTerritoryLabel
	{
		get
		{
			return selectedTerritoryLabel;
		}
		set
		{
			if (selectedTerritoryLabel != value)
			{
				selectedTerritoryLabel = value;
				RaisePropertyChanged(StringResolver.GetString(-280710492));
			}
		}
	}

    public TerritoryMasterMapViewModel(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    /// <summary>
    /// Re-notifies eight dependent properties whose names are resolved at run time. Call it
    /// whenever any input to IsPerformingMapFunctions or the Can* checks changes.
    /// </summary>
    private void RaiseMapFunctionStateChanged()
    {
        RaisePropertyChanged(StringResolver.GetString(-280710469));
        RaisePropertyChanged(StringResolver.GetString(-280710502));
        RaisePropertyChanged(StringResolver.GetString(-280710405));
        RaisePropertyChanged(StringResolver.GetString(-280710619));
        RaisePropertyChanged(StringResolver.GetString(-280710605));
        RaisePropertyChanged(StringResolver.GetString(-280710642));
        RaisePropertyChanged(StringResolver.GetString(-280710557));
        RaisePropertyChanged(StringResolver.GetString(-280710534));
    }

	/// <summary>
	/// Fire-and-forget: sets the flag, waits, then clears it. Overlapping calls are not tracked.
	/// Example: calls at 0 s and 1 s, each with 3, clear the flag at 3 s while the second wait runs
	/// until 4 s. seconds should be zero or more.
	/// </summary>
	public async void ShowMapLoading(int seconds)
	{
		IsMapLoading = true;
		await Task.Delay(seconds * 1000);
		IsMapLoading = false;
	}

	public void ShowMessageOnUiThread()
	{
		// Dispatcher.Invoke is synchronous, so a background caller blocks until the dialog closes.
		Application.Current.Dispatcher.Invoke(ShowMessage);
	}

	/// <summary>
	/// Takes projected coordinates in meters and converts them to geographic degrees. If the
	/// conversion gives null, the user is told and no label is created.
	/// </summary>
	public void AddLabel(double latitudeMeters, double longitudeMeters)
	{
		PointShape pointShape = HelperMethods.ConvertPointToGeographic(new PointShape(latitudeMeters, longitudeMeters));
		if (pointShape == null)
		{
			new SingleMessageDialog(congregationData.ProgramUI.TerritoryLocationNotFound)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
			return;
		}
		// A new unique ID is assigned before the editor opens, so the editor binds to a complete
		// label.
		SelectedTerritoryLabel = new TerritoryLabel
		{
			ID = congregationData.GenerateUniqueLabelId(),
			LatitudeMeters = latitudeMeters,
			LongitudeMeters = longitudeMeters
		};
		SelectedTerritoryLabel.LatitudeDegrees = pointShape.Y;
		SelectedTerritoryLabel.LongitudeDegrees = pointShape.X;
		if (new TerritoryLabelEditorWindow
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		}.ShowDialog().GetValueOrDefault())
		{
			// If the dialog is accepted but the text is blank, nothing is stored and
			// SelectedTerritoryLabel keeps the unsaved label. Only a cancelled dialog clears it.
			if (!string.IsNullOrWhiteSpace(SelectedTerritoryLabel.Text))
			{
				congregationData.CongregationTerritory.AddMasterMapLabel(SelectedTerritoryLabel);
				CreateLabelsLayer?.Invoke();
			}
		}
		else
		{
			SelectedTerritoryLabel = null;
		}
	}

	public void RemoveLabel(string labelId)
	{
		// Matches on the ID's string form, so labelId must equal ID.ToString(). An unknown ID
		// changes nothing.
		TerritoryLabel territoryLabel = congregationData.CongregationTerritory.MasterMapLabels.FirstOrDefault((TerritoryLabel label) => label.ID.ToString() == labelId);
		if (territoryLabel != null)
		{
			congregationData.CongregationTerritory.RemoveMasterMapLabel(territoryLabel.ID);
			CreateLabelsLayer?.Invoke();
		}
	}

	/// <summary>
	/// Returns a log text instead of throwing: failures inside the try are written into the log.
	/// CongregationBorderPolygon is replaced only when every step succeeds; otherwise the previous
	/// boundary stays.
	/// </summary>
	public string ImportBoundaryFromKmlFile(string filePath)
	{
		// The log header holds a timestamp and the program's major and minor version.
		string text = DateTime.Now.ToString(StringResolver.GetString(-280912567)) + StringResolver.GetString(-280710570) + ProgramConstants.MAJOR_VERSION + StringResolver.GetString(-280913476) + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;
		try
		{
			XDocument xDocument;
			// DTDs are ignored and no resolver is set, so external entities and DTDs are never
			// fetched while loading.
			using (XmlReader xmlReader = XmlReader.Create(filePath, new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Ignore,
				XmlResolver = null
			}))
			{
				xDocument = XDocument.Load(xmlReader);
			}
			// Takes the first element, anywhere in the file, whose local name matches the resolved
			// string. Namespaces are ignored, and later matching elements are skipped.
			string text2 = xDocument.Descendants().FirstOrDefault((XElement add) => add.Name.LocalName == StringResolver.GetString(-280958376))?.Value;
			if (string.IsNullOrWhiteSpace(text2))
			{
				// A missing or blank element only adds a log line; the stored boundary is
				// untouched.
				text = text + StringResolver.GetString(-280707699) + Environment.NewLine;
			}
			else
			{
				PolygonShape polygonShape = new PolygonShape();
				// A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps
				// left by runs of spaces or newlines between tuples.
				string[] array = text2.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				foreach (string text3 in array)
				{
					string[] array2 = text3.Split(',');
					// Each tuple must have two or three comma-separated parts; any third part is
					// accepted but never read.
					if (array2.Length < 2 || array2.Length > 3)
					{
						throw new FormatException(StringResolver.GetString(-280707628));
					}
					// Invariant culture makes '.' the decimal point whatever the user's locale.
					// Example: "-73.5,40.25,0" gives the vertex (-73.5, 40.25), first value as X.
					double num = double.Parse(array2[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
					double num2 = double.Parse(array2[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
					// Float style accepts the culture's NaN and infinity symbols, so those results
					// are rejected here before they reach the polygon.
					if (double.IsNaN(num) || double.IsInfinity(num) || double.IsNaN(num2) || double.IsInfinity(num2))
					{
						throw new FormatException(StringResolver.GetString(-280707792));
					}
					polygonShape.OuterRing.Vertices.Add(new Vertex(num, num2));
				}
				// Simple validation rejects rings the library considers invalid, and the library's
				// error text becomes the exception message.
				ShapeValidationResult shapeValidationResult = polygonShape.Validate(ShapeValidationMode.Simple);
				if (!shapeValidationResult.IsValid)
				{
					throw new FormatException(shapeValidationResult.ValidationErrors);
				}
				string wellKnownText = polygonShape.GetWellKnownText();
				Feature feature = new Feature(wellKnownText, StringResolver.GetString(-280908659));
				// A null result from the Web Mercator conversion is treated as a failure, so
				// nothing is stored.
				Feature feature2 = HelperMethods.ConvertFeatureToWebMercator(feature);
				if (feature2 == null)
				{
					throw new InvalidOperationException(StringResolver.GetString(-280707816));
				}
				// The log records the geographic text, but the stored boundary is the converted
				// Web Mercator text.
				text = text + StringResolver.GetString(-280707758) + wellKnownText + Environment.NewLine;
				congregationData.CongregationTerritory.CongregationBorderPolygon = feature2.GetWellKnownText();
			}
		}
		catch (IOException)
		{
			// File-access errors get a fixed two-line message; any other failure logs the full
			// exception text.
			text = text + Environment.NewLine + StringResolver.GetString(-280979694) + Environment.NewLine + StringResolver.GetString(-280979636);
		}
		catch (Exception ex2)
		{
			text = text + StringResolver.GetString(-280979840) + Environment.NewLine + ex2.ToString();
		}
		return text;
	}

	/// <summary>
	/// A new RelayCommand is built on every read of the property.
	/// </summary>
	public ICommand ImportBoundaryFromKML => new RelayCommand(ImportBoundary, CanImportBoundary);

	private bool CanImportBoundary()
	{
		if (CanEditMap)
		{
			return !IsPerformingMapFunctions;
		}
		return false;
	}

	private void ImportBoundary()
	{
		// Re-checks the guard so that calling Execute directly still cannot import while editing
		// is blocked.
		if (!CanImportBoundary())
		{
			return;
		}
		// With a boundary already present, the user must confirm the overwrite; a declined or
		// closed dialog aborts.
		if (!string.IsNullOrWhiteSpace(congregationData.CongregationTerritory.CongregationBorderPolygon) && !new MessageDialog5(congregationData.ProgramUI.TerritoryMasterMapBoundaryAlreadyExists, congregationData.ProgramUI.AreYouSure)
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		}.ShowDialog().GetValueOrDefault())
		{
			return;
		}
		try
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Filter = StringResolver.GetString(-280655851)
			};
			if (openFileDialog.ShowDialog().GetValueOrDefault())
			{
				string importLog = ImportBoundaryFromKmlFile(openFileDialog.FileName);
				// Runs after every chosen file, whatever the outcome, since import failures show
				// only in the log. Closing the file dialog skips this and the log.
				BoundaryImported?.Invoke();
				HelperMethods.SaveOpenImportLog(congregationData, importLog, congregationData.ProgramUI.ImportBoundaryFromKML);
			}
		}
		catch (Exception ex)
		{
			// Catches failures from the dialogs, the callback or log saving, and shows them in a
			// dialog on the UI thread.
			Application.Current.Dispatcher.Invoke(delegate
			{
				new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString())
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
			});
		}
	}

	public ICommand DeleteTerritoryBoundary => new RelayCommand(delegate
	{
		// Clears the boundary to an empty string only after confirmation, then re-notifies the
		// dependent states.
		if (new MessageDialog5(congregationData.ProgramUI.WarningPermanentlyDeleteData, congregationData.ProgramUI.AreYouAbsolutelySure)
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		}.ShowDialog().GetValueOrDefault())
		{
			congregationData.CongregationTerritory.CongregationBorderPolygon = string.Empty;
			BoundaryDeleted?.Invoke();
			RaiseMapFunctionStateChanged();
		}
	}, () => !IsPerformingMapFunctions && !string.IsNullOrWhiteSpace(congregationData.CongregationTerritory.CongregationBorderPolygon) && congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);

	public ICommand AddEditLabels => new RelayCommand(delegate
	{
		if (CanAddEditLabels())
		{
			// Toggles label mode. The guard lets label mode be switched off while it is active,
			// but blocks switching it on while another mode runs.
			IsAddingEditingLabels = !IsAddingEditingLabels;
		}
	}, CanAddEditLabels);

	private bool CanAddEditLabels()
	{
		if (CanEditMap)
		{
			if (IsPerformingMapFunctions)
			{
				// Example: while a shape is being drawn, IsPerformingMapFunctions is true and
				// IsAddingEditingLabels is false, so the command is disabled.
				return IsAddingEditingLabels;
			}
			return true;
		}
		return false;
	}

	public ICommand LocateKingdomHallAddress => new RelayCommand(delegate
	{
		// Raises one of the notifications also sent by RaiseMapFunctionStateChanged and does
		// nothing else; listeners to that property do the work.
		RaisePropertyChanged(StringResolver.GetString(-280710642));
	}, CanLocateKingdomHallAddress);

	private bool CanLocateKingdomHallAddress()
	{
		// Requires a non-blank hall address, a non-expired status and Edit access.
		if (!string.IsNullOrWhiteSpace(congregationData.Congregation.KingdomHallAddress))
		{
			if (congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired)
			{
				return congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
			}
			return false;
		}
		return false;
	}

	public ICommand SaveMasterMap => new RelayCommand(SaveMasterMapToFile, CanSaveMasterMap);

	private bool CanSaveMasterMap()
	{
		if (!IsPerformingMapFunctions && SelectedTerritoryMasterMapPaperSize != null && congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired)
		{
			// Allows both View and Edit access; any other access value disables saving.
			if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.View)
			{
				return congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
			}
			return true;
		}
		return false;
	}

	private async void SaveMasterMapToFile()
	{
		// Only the CongregationGold status may save. Any other status gets a message and stops.
		if (congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold)
		{
			new MessageDialog2(congregationData.ProgramUI.FeatureAvailableInCongregationGold)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}
		else
		{
			// Saving without a boundary shows an error and stops before any file dialog opens.
			if (string.IsNullOrWhiteSpace(congregationData.CongregationTerritory.CongregationBorderPolygon))
			{
				new MessageDialog(congregationData.ProgramUI.TerritoryMasterMapSaveError, congregationData.ProgramUI.TerritoryMasterMapBoundaryNotExist)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				return;
			}
			if (!new MessageDialog4(congregationData.ProgramUI.TerritoryMasterMapSaveMessage, congregationData.ProgramUI.AreYouSure, string.Empty)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog().GetValueOrDefault())
			{
				return;
			}
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			// The default file name joins the congregation name, a localized title and the paper
			// size enum name, separated by the language's space character.
			saveFileDialog.FileName = congregationData.Congregation.Name + congregationData.CongregationLanguageUI.SPACECHAR + congregationData.CongregationLanguageUI.MasterTerritoryMap + congregationData.CongregationLanguageUI.SPACECHAR + SelectedTerritoryMasterMapPaperSize.Size.ToString();
			saveFileDialog.DefaultExt = StringResolver.GetString(-280815069);
			saveFileDialog.Filter = StringResolver.GetString(-280703986);
			SaveFileDialog saveFileDialogSaveMasterMap = saveFileDialog;
			if (saveFileDialogSaveMasterMap.ShowDialog().GetValueOrDefault())
			{
				// The callback runs on a thread-pool thread, so its handler must marshal any UI
				// work itself. Because this method is async void, an exception from the handler
				// surfaces on the UI context after the await.
				await Task.Run(delegate
				{
					SaveFileSelected?.Invoke(saveFileDialogSaveMasterMap.FileName);
				});
			}
		}
	}

	private bool MatchesSelectedPaperSize(PaperSize paperSize)
	{
		// Example: a stored size index of 2 and quality index 1 match only a PaperSize whose
		// (int)Size is 2 and whose Quality casts from 1.
		if ((int)paperSize.Size == SelectedTerritoryMasterMapPaperSizeIndex)
		{
			return paperSize.Quality == SelectedTerritoryMasterMapQualityType;
		}
		return false;
	}

	private void ShowMessage()
	{
		// Creates a window, so this must run on the UI thread; ShowMessageOnUiThread provides that
		// from other threads.
		new MessageDialog(StringResolver.GetString(-280707913), string.Empty)
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		}.ShowDialog();
	}
}
