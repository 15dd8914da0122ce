using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Hackwork
{
    /// <summary>
    /// Lets the BinaryFormatter write saved games although MonoGame's structs (Vector2, Matrix, Color, BoundingBox,
    /// VertexPositionColor, ...) are not marked serializable and .NET no longer serializes delegates: a struct is
    /// written by its fields, a delegate by its type, method and target.
    /// </summary>
    class SerializationSurrogates : ISurrogateSelector
    {
        #region Private Fields
        private readonly StructSurrogate mStructSurrogate = new StructSurrogate();
        private readonly DelegateSurrogate mDelegateSurrogate = new DelegateSurrogate();
        #endregion

        #region ISurrogateSelector Members

        /// <summary>
        /// Serializable types are left to the formatter; only delegates and non-serializable structs get a surrogate.
        /// </summary>
        public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            selector = this;
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return mDelegateSurrogate;
            }
            if (type.IsValueType && !type.IsSerializable)
            {
                return mStructSurrogate;
            }
            selector = null;
            return null;
        }

        public void ChainSelector(ISurrogateSelector selector)
        {
            throw new NotSupportedException();
        }

        public ISurrogateSelector GetNextSelector()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Writes and reads every instance field of a struct by name.
        /// </summary>
        private class StructSurrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    info.AddValue(f.Name, f.GetValue(obj));
                }
            }

            /// <summary>
            /// The boxed struct is filled in place and returned, so the formatter takes it as the value read.
            /// </summary>
            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(obj, info.GetValue(f.Name, f.FieldType));
                }
                return obj;
            }
        }

        /// <summary>
        /// Writes a delegate as a DelegateReference; reading never reaches this surrogate, because the stream names
        /// DelegateReference instead of the delegate type.
        /// </summary>
        private class DelegateSurrogate : ISerializationSurrogate
        {
            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                Delegate d = (Delegate)obj;
                info.SetType(typeof(DelegateReference));
                info.AddValue("mType", d.GetType().AssemblyQualifiedName);
                info.AddValue("mMethodType", d.Method.DeclaringType.AssemblyQualifiedName);
                info.AddValue("mMethod", d.Method.ToString());
                info.AddValue("mTarget", d.Target);
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// What a delegate is written as; the formatter replaces it by the delegate it names once it is read.
        /// </summary>
        [Serializable]
        private class DelegateReference : IObjectReference
        {
            // Only the formatter fills these, by the names the surrogate gave them.
#pragma warning disable 0649
            private string mType;
            private string mMethodType;
            private string mMethod;
            private object mTarget;
#pragma warning restore 0649

            /// <summary>
            /// Finds the method by its signature among the declaring type's methods and binds it to the target.
            /// </summary>
            public object GetRealObject(StreamingContext context)
            {
                foreach (MethodInfo m in Type.GetType(mMethodType, true).GetMethods(
                    BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.ToString() == mMethod)
                    {
                        return Delegate.CreateDelegate(Type.GetType(mType, true), mTarget, m);
                    }
                }
                throw new SerializationException("Method " + mMethod + " not found.");
            }
        }
    }
}
