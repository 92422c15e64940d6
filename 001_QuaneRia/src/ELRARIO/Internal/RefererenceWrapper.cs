/*
 * Holds an object through a weak reference but keeps the hash code it had when wrapped, so the
 * hash stays fixed after the object is collected. Equality needs both targets alive.
 */
using System;

namespace ELRARIO.Internal
{
	internal class RefererenceWrapper : IEquatable<RefererenceWrapper>
	{
		private readonly WeakReference reference;
		private readonly int hashCode;
		
		internal RefererenceWrapper(object provider)
		{
			if (provider == null) 
			{
				throw new ArgumentNullException("provider");
			}
			this.hashCode = provider.GetHashCode();
			this.reference = new WeakReference(provider);
		}

		public object Reference
		{
			get { return this.reference.Target; }
		}

		public bool Equals(RefererenceWrapper other)
		{
			// Differing cached hashes settle inequality without touching either weak reference.
			if (hashCode != other.hashCode)
			{
				return false;
			}

			object otherTarget = other.reference.Target;
			object target = this.reference.Target;

			// A collected target equals nothing, not even a wrapper of the same object.
			if (object.ReferenceEquals(null, target))
			{
				return false;
			}

			if (object.ReferenceEquals(null, otherTarget))
			{
				return false;
			}

			return object.Equals(target, otherTarget);
		}

		public override int GetHashCode()
		{
			return hashCode;
		}
	}
}
