// Stand-in for UniRx (UniRx, UniRx.Triggers) on System.Reactive: reactive properties, Subscribe,
// AddTo, ObserveEveryValueChanged and the 2D trigger observables, as far as the scripts use them.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// Gives its value at once on Subscribe, then each change.
	/// </summary>
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>
	{
		[SerializeField]
		private T value;
		[NonSerialized]
		private readonly Subject<T> changes = new Subject<T> ();

		public T Value {
			get { return value; }
			set {
				if (EqualityComparer<T>.Default.Equals (this.value, value))
					return;
				this.value = value;
				changes.OnNext (value);
			}
		}

		public IDisposable Subscribe (IObserver<T> observer)
		{
			IDisposable subscription = changes.Subscribe (observer);
			observer.OnNext (value);
			return subscription;
		}
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int>
	{
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T> (this IObservable<T> source, Action<T> onNext)
		{
			return System.ObservableExtensions.Subscribe (source, onNext);
		}
	}

	public static class DisposableExtensions
	{
		/// <summary>
		/// Disposed when the component's object is destroyed.
		/// </summary>
		public static T AddTo<T> (this T disposable, Component component) where T : IDisposable
		{
			component.gameObject.disposables.Add (disposable);
			return disposable;
		}
	}

	public static class ObserveExtensions
	{
		/// <summary>
		/// Gives the value at once, then on each frame that it changed; ends when the source is
		/// destroyed.
		/// </summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty> (this TSource source, Func<TSource, TProperty> property)
			where TSource : class
		{
			return Observable.Create<TProperty> (observer => {
				TProperty last = property (source);
				observer.OnNext (last);
				Action poll = null;
				poll = () => {
					if (source is UnityEngine.Object unity_object && unity_object == null) {
						Engine.polls.Remove (poll);
						observer.OnCompleted ();
						return;
					}
					TProperty current = property (source);
					if (EqualityComparer<TProperty>.Default.Equals (last, current))
						return;
					last = current;
					observer.OnNext (current);
				};
				Engine.polls.Add (poll);
				return Disposable.Create (() => Engine.polls.Remove (poll));
			});
		}
	}
}

namespace UniRx.Triggers
{
	/// <summary>
	/// Receives the trigger messages sent to its object.
	/// </summary>
	public class ObservableTrigger2DTrigger : MonoBehaviour
	{
		internal readonly Subject<Collider2D> enter = new Subject<Collider2D> ();
		internal readonly Subject<Collider2D> stay = new Subject<Collider2D> ();
		internal readonly Subject<Collider2D> exit = new Subject<Collider2D> ();

		private void OnTriggerEnter2D (Collider2D other) { enter.OnNext (other); }

		private void OnTriggerStay2D (Collider2D other) { stay.OnNext (other); }

		private void OnTriggerExit2D (Collider2D other) { exit.OnNext (other); }
	}

	public static class ObservableTriggerExtensions
	{
		public static IObservable<Collider2D> OnTriggerEnter2DAsObservable (this GameObject go) { return Trigger (go).enter; }

		public static IObservable<Collider2D> OnTriggerStay2DAsObservable (this GameObject go) { return Trigger (go).stay; }

		public static IObservable<Collider2D> OnTriggerExit2DAsObservable (this GameObject go) { return Trigger (go).exit; }

		private static ObservableTrigger2DTrigger Trigger (GameObject go)
		{
			return go.GetComponent<ObservableTrigger2DTrigger> () ?? go.AddComponent<ObservableTrigger2DTrigger> ();
		}
	}
}
