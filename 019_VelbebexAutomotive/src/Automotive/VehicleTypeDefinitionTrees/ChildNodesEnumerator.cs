using System;
using System.Collections;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees
{
  /// <summary>
  /// Реализация итератора для узлов части дерева.
  /// </summary>
  public class ChildNodesEnumerator : IEnumerator, System.Collections.Generic.IEnumerator<NamedNode>, IDisposable
  {
    #region Public interfaces
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="firstNode">Первый узел части дерева.</param>
    public ChildNodesEnumerator(NamedNode firstNode)
    {
      _firstNode = firstNode;
      // Puts the enumerator before the first node, so the first MoveNext yields firstNode itself.
      Reset();
    }

    #region interface IEnumerator

    /// <summary>
    /// Свойство итератора, определяющего текущий узел.
    /// </summary>
    public Object Current
    {
      // Returns null before the first MoveNext and after the end instead of throwing.
      get
      {
        return (_childNode);
      }
    }

    /// <summary>
    /// Метод итератора, осуществляющий переход на следующий узел.
    /// </summary>
    /// <returns>True, если мы перешли успешно, иначе False.</returns>
    public bool MoveNext()
    {
      // A null firstNode makes the first call return false, and once past the end every call
      // returns false until Reset.
      if (_isInitState)
      {
        _childNode = _firstNode;
        _isInitState = false;
      }
      else if (_childNode != null)
      {
        _childNode = _childNode.NextSibling;
      }
      return (_childNode == null ? false : true);
    }


    /// <summary>
    /// Метод итератора, осуществляющий сброс состояния итератора.
    /// </summary>
    public void Reset()
    {
      _childNode = null;
      // This flag tells "before the first node" apart from "past the last node", since _childNode
      // is null in both.
      _isInitState = true;
    }
    #endregion

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    NamedNode System.Collections.Generic.IEnumerator<NamedNode>.Current { get { return _childNode; } }

    #endregion

    #region Private & internal members
    // реализация Dispose
    protected virtual void Dispose(bool disposing)
    {
      // Check to see if Dispose has already been called.
      if (!this._disposed)
      {
        // Если вызван Dispose, то освобождаем все управляемые объекты, на которые
        // существуют ссылки
        if (disposing)
        {
          // Dispose state (managed objects)
          _firstNode = null;
          // After disposal Reset and MoveNext still run but yield no nodes.
          _childNode = null;
        }
        // Note disposing has been done.
        _disposed = true;
      }
    }

    // Element info.
    private bool _isInitState;
    private bool _disposed;
    private NamedNode? _firstNode;
    private NamedNode? _childNode;
    #endregion
  }
}
