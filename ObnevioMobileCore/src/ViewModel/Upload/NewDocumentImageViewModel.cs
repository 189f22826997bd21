/*
 * Keeps a stack of saved image processing states for a new document image, together with one
 * working copy that is being edited. The image constructor seeds the stack with a default state.
 * GetWorkingImageProcessingState lazily clones the top entry, and
 * IsWorkingImageProcessingStateChanged compares that copy with the top by value.
 * SaveImageProcessingState pushes a clone, and ResetWorkingImageProcessingState drops the working
 * copy so the next get clones the current top afresh. ImageProcessingState supplies value equality
 * over its settings and cropping points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;

using MvvmCross.Commands;
using MvvmCross.Navigation;
using ImageProcessing;

using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
	public class NewDocumentImageViewModel : CameraPictureViewModel
	{

		#region Properties

		public ICommand SingleTapCommand { get; set; }

		public bool IsWorkingImageProcessingStateChanged
		{
			get
			{
				if (_workingState == null)
				{
					return false;
				}
				else
				{
					var currentState = _imageProcessingStates.Peek();
					// Uses the overloaded != for value comparison; a working copy that was just
					// cloned and not edited compares equal and yields false.
					return _workingState != currentState;
				}
			}
		}

		#endregion


		#region Variables
		private ImageProcessingState _workingState;

		private Stack<ImageProcessingState> _imageProcessingStates = new Stack<ImageProcessingState>();

		#endregion


		#region Constructors

		public NewDocumentImageViewModel(NewDocumentImage image) : base(image)
		{
			_imageProcessingStates.Push(new ImageProcessingState());
		}

		/// <summary>
		/// This constructor pushes nothing, and Peek throws InvalidOperationException on an empty
		/// stack, so the working state getters need the image constructor's seed entry.
		/// </summary>
		public NewDocumentImageViewModel(IMvxNavigationService navService = null) : base(navService)
		{
		}


		#endregion


		#region Methods

		public ImageProcessingState GetWorkingImageProcessingState()
		{
			if (_workingState == null)
			{
				// Cloning keeps edits to the working copy from changing the saved top entry until
				// it is explicitly saved.
				_workingState = _imageProcessingStates.Peek().Clone();
			}
			return _workingState;
		}

		public void ResetWorkingImageProcessingState()
		{
			_workingState = null;
		}

		public void SaveImageProcessingState(ImageProcessingState state)
		{
			// Pushes a copy so that later changes to the passed state do not alter the saved
			// entry; the working copy is left as it is.
			_imageProcessingStates.Push(state.Clone());
		}
		#endregion
	}

	public class ImageProcessingState
	{
		public RotateState Rotate { get; set; }
		public ColorState Color { get; set; }
		public CropState Crop { get; set; }
		public OcrState Ocr { get; set; }
		public string OcrLanguage { get; set; }
		public List<Tuple<int, int>> CroppingPoints { get; private set; }

		public ImageProcessingState()
		{
			CroppingPoints = new List<Tuple<int, int>>();
		}

		public ImageProcessingState Clone()
		{
			// CroppingPoints is filled into the clone's own new list, so the two objects share no
			// list; the tuples themselves are immutable, so sharing them is harmless.
			var clone = new ImageProcessingState
			{
				Rotate = this.Rotate,
				Color = this.Color,
				Crop = this.Crop,
				Ocr = this.Ocr,
				OcrLanguage = this.OcrLanguage
			};

			foreach (var point in this.CroppingPoints)
			{
				clone.CroppingPoints.Add(point);
			}

			return clone;
		}
		public override bool Equals(object obj)
		{
			var other = obj as ImageProcessingState;
			if (other == null)
			{
				return false;
			}
			else
			{
				if (other.CroppingPoints == null)
				{
					return false;
				}
				else if (other.CroppingPoints.Count != this.CroppingPoints.Count)
				{
					return false;
				}
				else
				{
					// The comparison depends on order: the same points in a different order are
					// unequal.
					for (int i = 0; i < other.CroppingPoints.Count; i++)
					{
						if (other.CroppingPoints[i].Item1 != this.CroppingPoints[i].Item1)
						{
							return false;
						}
						if (other.CroppingPoints[i].Item2 != this.CroppingPoints[i].Item2)
						{
							return false;
						}
					}
				}

				return other.Rotate == this.Rotate && other.Color == this.Color && other.Crop == this.Crop && other.Ocr == this.Ocr && other.OcrLanguage == this.OcrLanguage;
			}
		}

		public override int GetHashCode()
		{
			// Follows the FNV-1a pattern (offset basis and prime as int), with overflow wrapping
			// under C#'s default unchecked arithmetic; cropping points are left out, which still
			// keeps equal states hashing equal.
			var hashCode = -2128831035;
			hashCode = hashCode * 16777619 ^ this.Rotate.GetHashCode();
			hashCode = hashCode * 16777619 ^ this.Color.GetHashCode();
			hashCode = hashCode * 16777619 ^ this.Crop.GetHashCode();
			hashCode = hashCode * 16777619 ^ this.Ocr.GetHashCode();
			hashCode = hashCode * 16777619 ^ (this.OcrLanguage?.GetHashCode() ?? 0);
			return hashCode;
		}

		public static bool operator ==(ImageProcessingState state1, ImageProcessingState state2)
		{
			// The cast to object avoids recursing into this operator; two nulls are equal, and
			// null versus non-null is not.
			if ((object)state1 == null)
			{
				return ((object)state2 == null);
			}

			return state1.Equals(state2);
		}

		public static bool operator !=(ImageProcessingState state1, ImageProcessingState state2)
		{
			return !(state1 == state2);
		}
	}
}
