/*
 * Derives property-change notifications from a dependency graph that is built once per instance.
 * The constructor reflects over the runtime type's properties and reads DependenciesAttribute from
 * each property and its accessors. It turns these into directed edges between names and adds a
 * self-edge for every property. NotifyChange expands the given names to every name reachable in
 * the graph and keeps only those that are properties of this type. It then raises PropertyChanged
 * for ordinary properties, or RaiseCanExecuteChanged for command properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using System.Reflection;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Silverlight.Core
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Impacting Target of opportunity")]
	public class ViewModel : IViewModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Adjacency list in which a key's list holds the names to notify when that key changes.
		/// Edges are not de-duplicated; the traversal tolerates repeats and cycles.
		/// </summary>
		private Dictionary<string, List<string>> dependencyGraph = new Dictionary<string, List<string>>();
		/// <summary>
		/// Holds only names that are properties of this type, each tagged Normal or ICommand.
		/// NotifyChange uses it to drop attribute names that are not properties.
		/// </summary>
		private Dictionary<string, PropertyType> propertiesDictionary = new Dictionary<string, PropertyType>();

		public ViewModel()
		{
			InitializeDependencyGraph();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed")]
		protected void NotifyChange(string commaSeparatedPropertyNames)
		{
			NotifyChange(commaSeparatedPropertyNames, false);
		}

		protected void NotifyChange(string commaSeparatedPropertyNames, bool skipAutoDependencyResolution)
		{
			List<string> properties = DependenciesAttribute.ParseCommaSeparatedFields(commaSeparatedPropertyNames);
			if(skipAutoDependencyResolution)
			{
				// Names are raised exactly as given. Each one must be a property of this type, or
				// the dictionary lookup in raisePropertyChange throws.
				raisePropertyChanges(properties);
				return;
			}
			// Collects names in the order they are first reached, without duplicates, so a
			// property reached from several inputs is raised once.
			List<string> raiseEvents = new List<string>();
			foreach(string eachProperty in properties)
			{
				// Throws ArgumentException for a name not in the graph. Example: a getter marked
				// Dependencies("Price,Quantity") on Total adds the edge Price→Total, so
				// NotifyChange("Price") raises Price and then Total.
				foreach(string connectedProperty in GetConnectedNodes(eachProperty))
				{
					//Ignore connected nodes that aren't properties on this ViewModel
					if(propertiesDictionary.ContainsKey(connectedProperty) && !raiseEvents.Contains(connectedProperty))
						raiseEvents.Add(connectedProperty);
				}
			}
			raisePropertyChanges(raiseEvents);
		}

		protected void RaiseEvent(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected void RaiseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
				handler(this, args);
		}

		//
		//Adds to graph
		//

		private void AddDirectedEdge(string node0, string node1)
		{
			if(!dependencyGraph.ContainsKey(node0))
				dependencyGraph.Add(node0,new List<string>());
			dependencyGraph[node0].Add(node1);
		}

		private void AddDirectedEdges(string node, List<string> links)
		{
			foreach(string link in links)
				AddDirectedEdge(node, link);
		}

		private void AddDirectedEdges(List<string> nodes, string link)
		{
			foreach(string node in nodes)
				AddDirectedEdge(node, link);
		}

		//
		//Graph creators
		//

		private void InitializeDependencyGraph()
		{
			// Includes non-public properties. Only the first DependenciesAttribute found on each
			// member is used.
			PropertyInfo[] pInfos = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			foreach(PropertyInfo pInfo in pInfos)
			{
				MethodInfo getMethod = pInfo.GetGetMethod(true);
				MethodInfo setMethod = pInfo.GetSetMethod(true);
				object[] propDependanciesArray = pInfo.GetCustomAttributes(typeof(DependenciesAttribute), true);

				// A getter's dependencies point inward: each listed field gets an edge to this
				// property, so a change to the field reaches the property.
				if(getMethod != null)
				{
					//Add dependencies specified for the getter in the property
					if(propDependanciesArray.Length > 0)
						AddDirectedEdges(((DependenciesAttribute)propDependanciesArray[0]).Fields, pInfo.Name);
					//Add dependencies specified for the getter's method
					object[] getDependanciesArray = getMethod.GetCustomAttributes(typeof(DependenciesAttribute), true);
					if(getDependanciesArray.Length > 0)
						AddDirectedEdges(((DependenciesAttribute)getDependanciesArray[0]).Fields, pInfo.Name);
				}
				//Add dependencies specified for the setter in the property
				if(setMethod != null)
				{
					// A setter's dependencies point outward: this property gets an edge to each
					// listed field, so a change to the property reaches those fields.
					if(propDependanciesArray.Length > 0)
						AddDirectedEdges(pInfo.Name, ((DependenciesAttribute)propDependanciesArray[0]).Fields);
					if(setMethod != null)
					{
						//Add dependencies specified for the setter's method
						object[] setDependanciesArray = setMethod.GetCustomAttributes(typeof (DependenciesAttribute), true);
						if(setDependanciesArray.Length > 0)
							AddDirectedEdges(pInfo.Name, ((DependenciesAttribute)setDependanciesArray[0]).Fields);
					}
				}
				//Add edge for every property from itself
				AddDirectedEdge(pInfo.Name, pInfo.Name);

				//Add Property to Node Type Dictionary
				if(!propertiesDictionary.ContainsKey(pInfo.Name) && dependencyGraph.ContainsKey(pInfo.Name))
					propertiesDictionary.Add(pInfo.Name, typeof(ICommand).IsAssignableFrom(pInfo.PropertyType)
														  ? PropertyType.ICommand
														  : PropertyType.Normal);
			}
		}

		/// <summary>
		/// Depth-first walk that appends each newly reached name to vistedNodes. A name already in
		/// the list is not expanded again, which ends cycles.
		/// </summary>
		private void TraverseGraph(List<string> vistedNodes, string node)
		{
			if (!dependencyGraph.ContainsKey(node)) return;
			foreach (string innerNode in dependencyGraph[node])
			{
				//If this is the first time we've visited this node, put it in the list and keep going
				if (!vistedNodes.Contains(innerNode))
				{
					vistedNodes.Add(innerNode);
					TraverseGraph(vistedNodes, innerNode);
				}
			}
		}

		//
		//Dependency Resolution functions
		//
		private List<string> GetConnectedNodes(string property)
		{
			if(!dependencyGraph.ContainsKey(property))
				throw new ArgumentException("property [" + property + "] was not found in the dependency graph.");
			// Seeding the list with the start name puts it first and stops its self-edge from
			// adding it a second time.
			var connectedNodes = new List<string> { property };
			TraverseGraph(connectedNodes, property);
			return connectedNodes;
		}

		//
		//Raise event (or ICommand.RaiseCanExecuteChanged)
		//
		private void raisePropertyChanges(List<string> properties)
		{
			foreach(string name in properties)
				raisePropertyChange(name);
		}

		private void raisePropertyChange(string propertyName)
		{
			PropertyType type = propertiesDictionary[propertyName];
			if(type == PropertyType.ICommand)
			{
				// The command is read from the property when the change is raised. A null value,
				// or one that does not implement IDelegateCommand, raises nothing, and command
				// properties never raise PropertyChanged.
				ICommand command = this.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(this, null) as ICommand;
				if(command != null) //Skip the RaiseCanExecuteChanged step if the command is null
					if(command is IDelegateCommand)
						((IDelegateCommand)command).RaiseCanExecuteChanged();
			}
			else
			{
				if(PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		private enum PropertyType { Normal, ICommand }
	}
}
