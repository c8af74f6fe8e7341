// Namespaces that files import and that hold nothing they use.
namespace viva { }
namespace Zalritor.Interface { }
