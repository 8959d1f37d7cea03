/*
 * Builds, once per process, a registry that maps each ElementBase subclass in this assembly to a
 * MemberBinding holding its element name, base name and static GetElementDefinition method.
 * Instances use that registry to add declarations to one application model XElement. Element
 * declarations come from invoking the registered method and are appended. Enumeration definitions
 * are inserted at the front. Per-instance sets keep any type from being declared twice in the same
 * model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Xml.Linq;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;

namespace AtfxTools;

public class AtfxDeclarationsManager
{
    private XElement applicationModel;
    /// <summary>
    /// Shared by all instances and written only by the static scan, so later lookups only read it.
    /// </summary>
    private static readonly Dictionary<Type, MemberBinding> declarationInformation;
    /// <summary>
    /// Per-instance, so each new application model starts with nothing declared.
    /// </summary>
    private readonly HashSet<Type> generatedApplicationElementDeclarations;
    private readonly HashSet<Type> generatedEnumerationDeclarations;

    // Creates instance of AtfxDeclarationsManager.
    public AtfxDeclarationsManager(XElement applicationModelElement)
    {
        this.applicationModel = applicationModelElement;
        this.generatedApplicationElementDeclarations = new HashSet<Type>();
        this.generatedEnumerationDeclarations = new HashSet<Type>();
    }

    // Static constructor.
    static AtfxDeclarationsManager()
    {
        AtfxDeclarationsManager.declarationInformation = new Dictionary<Type, MemberBinding>();
        // Any exception thrown by the scan escapes the static constructor, which leaves the whole
        // class unusable for the rest of the process.
        AtfxDeclarationsManager.ScanAssembliesForConstantAndMethod();
    }

    /// <summary>
    /// This method will return the element name from the element class.
    /// </summary>
    public static string GetElementNameFromElementClass(Type elementClass)
    {
        if (AtfxDeclarationsManager.declarationInformation.TryGetValue(elementClass, out var matchingDeclarationInformation))
        {
            return matchingDeclarationInformation.GetElementName();
        }

        return null;
    }

    /// <summary>
    /// Public method that generates application element declaration node.
    /// </summary>
    /// <param name="elementType"></param>
    public bool GenerateApplicationElementDeclarationIfNotAlreadyDeclared(Type elementType, AttributeChecker attributeChecker)
    {
        // Returns false for a repeat and true after appending, so callers can tell whether this
        // call produced the declaration.
        if (this.generatedApplicationElementDeclarations.Contains(elementType))
        {
            return false;
        }

        if (AtfxDeclarationsManager.declarationInformation.TryGetValue(elementType, out var matchingDeclarationInformation))
        {
            var methodInfo = matchingDeclarationInformation.GetMethod();
            // Invoked with a null target because the method is static; it must accept exactly the
            // manager and the checker, in that order.
            var result = methodInfo.Invoke(null, new object[] { this, attributeChecker });

            if (result is not XElement applicationElementDeclaration)
            {
                throw new AtfxWriterException(
                    $"{matchingDeclarationInformation.GetTargetType().Name}: unable to retrieve XElement. Result:{Environment.NewLine}{result}");
            }

            this.applicationModel.Add(applicationElementDeclaration);
            // Marked only after a successful add, so a failed invocation leaves the type
            // undeclared and a later call can try again.
            this.generatedApplicationElementDeclarations.Add(elementType);
            return true;
        }
        throw new AtfxWriterException(@$"Unable to find declaration information for {elementType.Name}. Have you scanned the
assembly to build up declaration information correctly using {nameof(AtfxDeclarationsManager.ScanAssembliesForConstantAndMethod)}()?");
    }

    public void GenerateEnumerationDeclaration(Type enumType)
    {
        if (this.generatedEnumerationDeclarations.Contains(enumType))
        {
            return;
        }

        XElement enumerationDefinition = AtfxHelper.GetEnumerationDefinition(enumType);
        // AddFirst keeps enumerations ahead of element declarations, but each new one goes before
        // the earlier ones, so they end up in reverse order of generation.
        this.applicationModel.AddFirst(enumerationDefinition);
        this.generatedEnumerationDeclarations.Add(enumType);
    }

    // Returns the declaration info.
    internal static MemberBinding FindDescriptorByElementName(string elementName)
    {
        // Linear search over the registry; if two classes share an element name, which binding is
        // returned depends on dictionary enumeration order.
        foreach (var item in AtfxDeclarationsManager.declarationInformation)
        {
            if (item.Value.GetElementName() == elementName)
            {
                return item.Value;
            }
        }
        return null;
    }

    internal static MemberBinding FindDescriptorByType(Type elementType)
    {
        if (AtfxDeclarationsManager.declarationInformation.TryGetValue(elementType, out var value))
        {
            return value;
        }

        return null;
    }

    // Collects the name constants and the declaration method of every element class in this assembly.
    private static void ScanAssembliesForConstantAndMethod()
    {
        var assembly = Assembly.GetAssembly(typeof(AtfxDeclarationsManager));
        // IsSubclassOf excludes ElementBase itself but includes indirect and abstract subclasses,
        // so those also need the constants and method.
        var elementTypes = assembly?.GetTypes().Where(type => type.IsSubclassOf(typeof(ElementBase)));

        if (elementTypes != null)
        {
            foreach (var elementType in elementTypes)
            {
                var elementNameField = AtfxDeclarationsManager.FindConstantField(elementType, "ElementName");
                var baseNameField = AtfxDeclarationsManager.FindConstantField(elementType, "BaseType");
                var declarationMethod = AtfxDeclarationsManager.FindDeclarationMethod(elementType);

                // One missing member stops the whole scan, so every matching class must supply all
                // three.
                if (elementNameField == null || baseNameField == null || declarationMethod == null)
                {
                    throw new AtfxWriterException("Unable to find the name constants and the declaration method on " + elementType.Name + ".");
                }

                if (elementNameField.GetRawConstantValue() is not string elementName)
                {
                    throw new AtfxWriterException("The element name constant on " + elementType.Name + " is not a string.");
                }

                if (baseNameField.GetRawConstantValue() is not string baseName)
                {
                    throw new AtfxWriterException("The base name constant on " + elementType.Name + " is not a string.");
                }

                var declaration = new MemberBinding();
                declaration.SetTargetType(elementType);
                declaration.SetElementName(elementName);
                declaration.SetBaseName(baseName);
                declaration.SetMethod(declarationMethod);
                // The indexer overwrites rather than throwing on a repeated key.
                AtfxDeclarationsManager.declarationInformation[elementType] = declaration;
            }
        }
    }

    private static MethodInfo FindDeclarationMethod(Type elementType)
    {
        string methodName = "GetElementDefinition";
        // With the default binding, a static method declared only on a base class is not found,
        // and overloads of this name would throw AmbiguousMatchException.
        MethodInfo methodInfo = elementType.GetMethod(methodName);

        if (methodInfo != null && !methodInfo.IsStatic)
        {
            // A missing method returns null and is reported by the scan, but an instance method is
            // rejected here.
            throw new AtfxWriterException(methodName + " must be static on " + elementType.Name);
        }

        return methodInfo;
    }

    private static FieldInfo FindConstantField(Type elementType, string fieldName)
    {
        // IsLiteral without IsInitOnly selects const fields. Inherited consts are not returned by
        // GetFields(), so each class must declare its own.
        return elementType.GetFields().FirstOrDefault(field => field.IsLiteral && !field.IsInitOnly && field.Name == fieldName);
    }
}
