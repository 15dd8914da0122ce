using System;
using Microsoft.Xna.Framework;

namespace Hackwork
{

	/// <summary>
	/// A 3D Frame that can be used to work with coordinate systems.
	/// </summary>
	[Serializable]
	public class Frame
	{
		#region Private Fields

		private Vector3 mPosition;
		private Quaternion mRotation;

		#endregion

		#region Public Properties
		/// <summary>
		/// Returns the origin frame which is the frame
		/// at the position (0|0|0)t.
		/// </summary>
		public static Frame Origin
		{
			get
			{
				return new Frame();
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Constructs a new frame at the origin.
		/// </summary>
		public Frame()
		{
			mPosition = Vector3.Zero;
			mRotation = Quaternion.Identity;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a copy of <c>this</c>.
		/// </summary>
		/// <returns>the copy</returns>
		public Frame Clone()
		{
			return (Frame) MemberwiseClone();
		}

		#endregion

		/// <summary>
		/// Translates and rotates <paramref name="a"/> according to <paramref name="b"/>.
		/// </summary>
		/// <param name="a">the frame.</param>
		/// <param name="b">the translation / rotation.</param>
		/// <returns>a frame same as <paramref name="a"/> but translated / rotated 
		///		according to <paramref name="b"/>.</returns>
		public static Frame operator +(Frame a, Frame b)
		{
			// Builds a fresh frame, so neither operand is changed.
			Frame result = Frame.Origin;

			// Positions add as plain vectors, so the result sits at the sum of both offsets.
			result.Translation = a.Translation + b.Translation;
			// The rotations are composed: a's turn first, then b's, as RotateWorld does.
			result.Rotation = Quaternion.Concatenate(a.Rotation, b.Rotation);

			return result;
		}


		#region Getter / Setters

		/// <summary>
		/// Gets or sets the position of <c>this</c>.
		/// </summary>
		public Vector3 Translation
		{
			get
			{
				return mPosition;
			}
			set
			{
				mPosition = value;
			}
		}


		/// <summary>
		/// Property to set and retrieve the translation of <c>this</c>.
		/// No y value is regarded.
		/// </summary>
		public Vector2 Position2D
		{
			get
			{
				// World Z becomes the 2D Y, so the map plane is X/Z with height dropped.
				return new Vector2(mPosition.X, mPosition.Z);
			}
			set
			{
				// Setting the 2D position always puts the frame at height zero and discards any
				// earlier Y.
				mPosition = new Vector3(value.X, 0f, value.Y);
			}
		}


		/// <summary>
		/// The rotation of <c>this</c>.
		/// </summary>
		public Quaternion Rotation
		{
			private get
			{
				return mRotation;
			}
			set
			{
				mRotation = value;
			}
		}

		/// <summary>
		/// The up vector of <c>this</c>.
		/// </summary>
		public Vector3 Up
		{
			get
			{
				// Normalised to remove drift when the rotation quaternion is not exactly unit
				// length.
				Vector3 up = Vector3.Transform(Vector3.UnitY, mRotation);
				up.Normalize();
				return up;
			}
		}

		/// <summary>
		/// The down vector of <c>this</c>.
		/// </summary>
		public Vector3 Down
		{
			get
			{
				return Vector3.Transform(-1f * Vector3.UnitY, mRotation);
			}
		}

		/// <summary>
		/// The forward vector of <c>this</c>.
		/// </summary>
		public Vector3 Forward
		{
			get
			{
				Vector3 forward = Vector3.Transform(-1f * Vector3.UnitZ, mRotation);
				forward.Normalize();
				return forward;
			}
			set
			{
				Vector3 direction = value;
				direction.Normalize();

				// Exact float equality only; a nearly equal direction still goes on to the acos
				// below.
				if(direction == Forward)
					return;

				// Dot of two unit vectors is the cosine of the angle between them, e.g. 0 gives
				// pi/2. Rounding can push it just past 1 or -1, where acos has no value.
				var angle =(float) Math.Acos(MathHelper.Clamp(Vector3.Dot(Forward,direction), -1f, 1f));
				// Cross of opposite vectors is zero, so turning by exactly 180 degrees turns about
				// the up vector instead.
				var axis = Vector3.Cross(Forward,direction);
				if(axis == Vector3.Zero)
					axis = Up;
				axis.Normalize();

				// Applied in world axes, as the axis is computed from world vectors.
				RotateWorld(axis, angle);
			}
		}

		/// <summary>
		/// The backward vector of <c>this</c>.
		/// </summary>
		public Vector3 Backward
		{
			get
			{
				return Vector3.Transform(Vector3.UnitZ, mRotation);
			}
			set
			{
				// Facing backward towards v is the same as facing forward towards -v.
				Forward = -1f * value;
			}
		}

		/// <summary>
		/// The left vector of <c>this</c>.
		/// </summary>
		public Vector3 Left
		{
			get
			{
				return Vector3.Transform(-1f * Vector3.UnitX, mRotation);
			}
		}

		/// <summary>
		/// The right vector of <c>this</c>.
		/// </summary>
		public Vector3 Right
		{
			get
			{
				return Vector3.Transform(Vector3.UnitX, mRotation);
			}
		}

		/// <summary>
		/// The matrix representing the translation and rotation of <c>this</c>.
		/// </summary>
		public Matrix Matrix
		{
			get
			{
				// Rotation first, then translation, so the frame turns about its own origin before
				// moving.
				return Matrix.CreateFromQuaternion(mRotation) *
					Matrix.CreateTranslation(mPosition);
			}
			set
			{
				Matrix rotation = value;
				mPosition = rotation.Translation;
				// Zeroes the translation row so only rotation reaches the quaternion conversion.
				rotation.Translation = rotation.Translation - rotation.Translation;
				mRotation = Quaternion.CreateFromRotationMatrix(rotation);
			}
		}

		/// <summary>
		/// The matrix representing the translation of <c>this</c>.
		/// </summary>
		public Matrix TranslationMatrix
		{
			get
			{
				return Matrix.CreateTranslation(mPosition);
			}
			set
			{
				mPosition = value.Translation;
			}
		}

		/// <summary>
		/// The matrix representing the rotation of <c>this</c>.
		/// </summary>
		public Matrix RotationMatrix
		{
			get
			{
				return Matrix.CreateFromQuaternion(mRotation);
			}
			set
			{
				mRotation = Quaternion.CreateFromRotationMatrix(value);
			}
		}

		#endregion

		/// <summary>
		/// Locally translates <c>this</c>.
		/// </summary>
		/// <param name="direction">the direction in which to translate locally.</param>
		public void TranslateLocal(Vector3 direction)
		{
			Vector3 newTrans = Vector3.Transform(direction, mRotation);
			mPosition = mPosition + newTrans;
		}

		/// <summary>
		/// Globally translates <c>this</c>.
		/// </summary>
		/// <param name="direction">the direction in which to translate.</param>
		public void TranslateWorld(Vector3 direction)
		{
			mPosition = mPosition + direction;
		}

		/// <summary>
		/// Locally rotates <c>this</c>.
		/// </summary>
		/// <param name="axis">the axis around which to rotate.</param>
		/// <param name="angle">the angle by which to rotate.</param>
		public void RotateLocal(Vector3 axis, float angle)
		{
			// Multiplying on the right applies the new turn in the frame's own axes.
			mRotation *= Quaternion.CreateFromAxisAngle(axis, angle);
		}

		/// <summary>
		/// Locally rotates <c>this</c> according to the euler angles
		/// specified.
		/// </summary>
		/// <param name="yaw">the yaw angle.</param>
		/// <param name="pitch">the pitch angle.</param>
		/// <param name="roll">the roll angle.</param>
		public void RotateLocal(float yaw, float pitch, float roll)
		{
			mRotation *= Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll);
		}

		/// <summary>
		/// Globally rotates <c>this</c>.
		/// </summary>
		/// <param name="axis">the axis around which to rotate.</param>
		/// <param name="angle">the angle by which to rotate.</param>
		public void RotateWorld(Vector3 axis, float angle)
		{
			// Concatenate applies the new turn after the current one, which makes it act in world
			// axes.
			mRotation = Quaternion.Concatenate(mRotation ,Quaternion.CreateFromAxisAngle(axis, angle));
		}

		/// <summary>
		/// Globally rotates <c>this</c> acoring to the euler angles
		/// specified.
		/// </summary>
		/// <param name="yaw">the yaw angle.</param>
		/// <param name="pitch">the pitch angle.</param>
		/// <param name="roll">the roll angle.</param>
		public void RotateWorld(float yaw, float pitch, float roll)
		{
			mRotation = Quaternion.Concatenate(mRotation ,Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
		}


		/// <summary>
		/// Returns the interpolated frame between <paramref name="start"/> and <paramref name="end"/>.
		/// </summary>
		/// <param name="start">the starting frame.</param>
		/// <param name="end">the end frame.</param>
		/// <param name="percentage">the percentage between the two.</param>
		/// <returns>the interpolated frame.</returns>
		public static Frame Interpolate(Frame start, Frame end, float percentage)
		{
			// Rotation uses slerp for constant angular speed; position uses a straight linear
			// blend, e.g. 0.25 moves a quarter of the way.
			var interpolated = new Frame
			{
				Rotation = Quaternion.Slerp(start.Rotation, end.Rotation, percentage),
				Translation = start.Translation + percentage * (end.Translation - start.Translation)
			};

			return interpolated;
		}
	}
}
