// Namespaces of the project that some files import but from which they use no type.
namespace Ext { }
namespace DorroRia.Common.Statistics { }
