/*
 * Tracks a position in a list of names and exposes First, Prev, Next and Last around the Current
 * one. A separate MethodId mode sits on top of the list. Update recomputes the neighbours under a
 * lock on the list and raises Updated. Collection changes arrive as weak events and go through
 * AsyncRuner, while the Move methods call Update directly. Each Move first asks UserStartMove
 * handlers for permission, and while a method is active the moves only leave it. After Dispose,
 * Update returns early and the collection listener is removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Welnovel.Analytic31.CommonClasses.UI
{
	// Для навигации по методам
	public class Navigation : IWeakEventListener, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Shared with the caller; it is also the lock for Update and MoveToLastName, and
		/// MoveToLastName adds to it when it is writable.
		/// </summary>
		private readonly IList<string> _collection;
		private AsyncRuner _asyncRuner;

		public Navigation(IList<string> items)
		{
            _asyncRuner = new AsyncRuner(Update, false, 100L);

			_collection = items;
			{
				var ncc = items as INotifyCollectionChanged;
				if (ncc != null)
				{
					// Removing before adding keeps the listener registered only once for this
					// instance.
					CollectionChangedEventManager.RemoveListener(ncc, this);
					CollectionChangedEventManager.AddListener(ncc, this);
				}
			}
			_current = null;
			// With _current null, this first Update sets Prev and Next to null, and only First and
			// Last take values from the list.
			Update();
		}

		public Navigation()
		{
            _asyncRuner = new AsyncRuner(Update, false, 100L);

			_collection = new List<string>();
			_current = null;
			Update();
		}


	    public event Action<object,UserStartMoveArgs> UserStartMove;

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
            // Every kind of collection change leads to a full recompute; returning true tells the
            // weak event manager that the event was handled.
            AsyncUpdate();
			return true;
		}

        private void AsyncUpdate()
        {
            if (_isDisposed)
            {
                return;
            }
            _asyncRuner.AsyncExecute(true);
        }

		private void Update()
		{
		    Update(null);
		}

		private void Update(object value)
		{
            if (_isDisposed)
            {
                return;
            }
			// Locks on the same object that MoveToLastName uses when it adds to the list.
			lock (_collection)
			{
                StaticLog.LogInfo("Navigation Update");
				if (_current == null)
				{
					Prev = null;
					Next = null;
				}
				else
				{
					// Example with list [a, b, c]: Current b gives Prev a and Next c, Current a
					// gives Prev null, and a Current that is not in the list clears both.
					var i = _collection.IndexOf(_current);
					if (i >= 0)
					{
						Prev = i > 0 ? _collection[i - 1] : null;
						Next = i < _collection.Count - 1 ? _collection[i + 1] : null;
					}
					else
					{
						Prev = null;
						Next = null;
					}
				}
				// First and Last are null for an empty list.
				First = _collection.FirstOrDefault();
				Last = _collection.LastOrDefault();
			}
		    // Updated is raised after the lock is released, on every call, even when no value
		    // changed.
		    OnUpdated();
		}

	    public event EventHandler Updated;

	    private void OnUpdated()
	    {
	        var handler = Updated;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
	    }

		public event PropertyChangedEventHandler PropertyChanged;

		public const string MethodIdStr = "MethodId";
		private string _methodId;

		public string MethodId
		{
			get { return _methodId; }
			set
			{
				_methodId = value;
				OnPropertyChanged(MethodIdStr);
				OnPropertyChanged(OnMethodStr);
			}
		}

        /// <summary>
        /// Set only by MoveToMethod: the method id when allowRewrite is true, otherwise null;
        /// LeaveMethod does not clear it.
        /// </summary>
        public string RewriteMethodId { get; set; }

		public const string OnMethodStr = "OnMethod";

		public bool OnMethod
		{
			// True whenever MethodId is non-null; the MethodId setter raises change notifications
			// for both properties.
			get { return _methodId != null; }
		}

		// Уход с метода на последний / заданный назначенный объект результата
		public bool LeaveMethod(string toLeave)
		{
			// Returns false and changes nothing when no method is active, which lets MoveFirst and
			// the other moves fall through to a normal move.
			lock (this)
			{
                StaticLog.LogInfo("Navigation LeaveMethod={0}", toLeave);
				if (string.IsNullOrEmpty(MethodId))
				{
					return false;
				}
				MethodId = null;
				// With no target, Current stays where it was before the method, or becomes First
				// if it was null; so MovePrev while on a method returns to Current rather than to
				// the previous item.
				if (string.IsNullOrEmpty(toLeave))
				{
					if (_current == null)
					{
						_current = _first;
					}
				}
				else
				{
					_current = toLeave;
				}
				OnPropertyChanged(CurrentStr);
				Update();
				return true;
			}
		}

		public void MoveToMethod(string methodId, bool allowRewrite = false)
		{
            StaticLog.LogInfo("Navigation MoveToMethod={0}", methodId);
			// If a UserStartMove handler refuses, MethodId and RewriteMethodId stay unchanged.
			if (!UserCanMove())
			{
				return;
			}
			lock (this)
			{
				// Current is left as it is, so a later LeaveMethod can return to it.
				MethodId = methodId;
                if (allowRewrite)
                {
                    RewriteMethodId = methodId;
                }
                else
                {
                    RewriteMethodId = null;
                }
			}
		}

		public const string CurrentStr = "Current";

		private string _current;

		public string Current
		{
			get
			{
				return _current;
			}
			set
			{
				// Strings are compared by ordinal equality, so setting the same name again raises
				// no notification.
				if (value == _current)
				{
					return;
				}
				_current = value;
				OnPropertyChanged(CurrentStr);
			}
		}

		private string _first;

		public string First
		{
			get { return _first; }
			set
			{
				if (value == _first) return;
				_first = value;
				OnPropertyChanged("First");
			}
		}

		private string _prev;

		public string Prev
		{
			get { return _prev; }
			set
			{
				if (value == _prev) return;
				_prev = value;
				OnPropertyChanged("Prev");
			}
		}

		private string _next;

		public string Next
		{
			get { return _next; }
			set
			{
				if (value == _next) return;
				_next = value;
				OnPropertyChanged("Next");
			}
		}

		private string _last;

		public string Last
		{
			get { return _last; }
			set
			{
				if (value == _last) return;
				_last = value;
				OnPropertyChanged("Last");
			}
		}

        private bool UserCanMove()
        {
            // All handlers receive the same args object, so when there are several handlers the
            // last one to write CanMove decides.
            var handler = UserStartMove;
            if (handler != null)
            {
                var args = new UserStartMoveArgs();
                handler(this, args);
                return args.CanMove;
            }

            return true;
        }

		public bool CanMoveFirst()
		{
			// False for an empty list or when Current is already First.
			return _current != _first && _first != null;
		}

		public void MoveFirst()
		{
            if (!UserCanMove())
            {
                return;
            }
			// While on a method, MoveFirst only leaves it onto First and stops there.
			if (LeaveMethod(_first))
			{
				return;
			}
			StaticLog.LogCommand("Navigation First = '{0}'", _first);
			Current = _first;
            Update();
		}

		public bool CanMovePrev()
		{
			// While on a method, Prev and Next stay enabled so the user can leave it even at
			// either end of the list.
			return _prev != null || OnMethod;
		}

		public void MovePrev()
		{
            if (!UserCanMove())
            {
                return;
            }
			if (LeaveMethod(null))
			{
				return;
			}
			StaticLog.LogCommand("Navigation Prev = '{0}'", _prev);
			// If Prev is null this clears Current, and the next Update then sets Prev and Next to
			// null.
			Current = _prev;
            Update();
		}

		public bool CanMoveNext()
		{
			return _next != null || OnMethod;
		}

		public void MoveNext()
		{
            if (!UserCanMove())
            {
                return;
            }
			if (LeaveMethod(null))
			{
				return;
			}
			StaticLog.LogCommand("Navigation Next = '{0}'", _next);
			Current = _next;
            Update();
		}

		public bool CanMoveLast()
		{
			return _current != _last && _last != null;
		}

		public void MoveLast()
		{
            if (!UserCanMove())
            {
                return;
            }
			if (LeaveMethod(_last))
			{
				return;
			}
			StaticLog.LogCommand("Navigation Last = '{0}'", _last);
			Current = _last;

            Update();
		}

		public void MoveToLastName(string name)
		{
			lock (this)
			{
				StaticLog.LogInfo("Navigation MoveToLastName={0}", name);
				// Selecting the name that is already current only leaves an active method; nothing
				// is added and Last is not changed.
				if (Current == name)
				{
					LeaveMethod(name);
					return;
				}
				// Clears the method directly rather than through LeaveMethod, so Current does not
				// fall back to First.
				MethodId = null;
				Current = name;
                // A read-only list is left unchanged, yet Last is still set to name until the
                // following Update resets Last to the list's own last item.
                if (!_collection.IsReadOnly)
				{
					lock (_collection)
					{
						if (!_collection.Contains(name))
						{
							_collection.Add(name);
						}
					}
				}
				Last = name;
				Update();
			}
		}

		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
        
        private bool _isDisposed = false;

		public void Dispose()
		{
            StaticLog.LogInfo("Navigation Dispose");
            // Set first, so any later AsyncUpdate or Update call returns at once.
            _isDisposed = true;
			var ncc = _collection as INotifyCollectionChanged;
            if (ncc != null)
            {
                CollectionChangedEventManager.RemoveListener(ncc, this);
            }
		    _asyncRuner.Dispose();
            _asyncRuner = null;
        }

		public void MoveToNull()
		{
            lock (this)
            {
                // Does not call Update or clear MethodId, and First and Last keep their values.
                Current = null;
                Prev = null;
                Next = null;
            }
        }
	}

    public class UserStartMoveArgs
    {
        public UserStartMoveArgs()
        {
            // Moves are allowed unless a UserStartMove handler sets this to false.
            CanMove = true;
        }
        
        public bool CanMove { get; set; }
    }
}
