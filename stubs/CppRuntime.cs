// Stand-in for the C and C++ runtime the program links: operator new/delete, the std::wstring,
// std::vector and std::_Tree internals its routines call, the string-stream buffer, exit-time
// registration and a few C library functions. They work on the 32-bit layouts the program reads.
global using static CppRuntime;
using System;
using System.Runtime.InteropServices;
using std;

internal static unsafe class CppRuntime
{
	internal static ep* dyl(ep* self, char* ptr, uint count) => throw new NotImplementedException();
	internal static void dtl(ep* self) => throw new NotImplementedException();
	internal static void dtc(ep* self, ep* right) => throw new NotImplementedException();
	internal static ep* dra(ep* self, ep* right) => throw new NotImplementedException();
	internal static void ebo(char* first, char* last) => throw new NotImplementedException();
	internal static void ebt(sbyte* first, sbyte* last) => throw new NotImplementedException();
	internal static void esv(TemplateInfo** first, TemplateInfo** last) => throw new NotImplementedException();
	internal static void eco() => throw new NotImplementedException();
	internal static void ecy() => throw new NotImplementedException();
	internal static void eqi() => throw new NotImplementedException();
	internal static void eqm() => throw new NotImplementedException();
	internal static void dvx() => throw new NotImplementedException();
	internal static void* dvy(uint bytes) => throw new NotImplementedException();
	internal static void egy(li* self) => throw new NotImplementedException();
	internal static void ehf(li* self, ep* first, uint count) => throw new NotImplementedException();
	internal static ep* ehz(li* self, ep* where, ep* value) => throw new NotImplementedException();
	internal static void erb(nn* self, TemplateInfo** value) => throw new NotImplementedException();
	internal static void eri(no* self, SrcFileInfo** value) => throw new NotImplementedException();
	internal static void eqj(nn* self) => throw new NotImplementedException();
	internal static void eqn(no* self) => throw new NotImplementedException();
	internal static void err(nn* self, uint newSize, _Value_init_tag* tag) => throw new NotImplementedException();
	internal static void gbn(ex* self, adq* allocator) => throw new NotImplementedException();
	internal static void gcr() => throw new NotImplementedException();
	internal static void fxk() => throw new NotImplementedException();
	internal static void dyg(em* self) => throw new NotImplementedException();
	internal static void eqq(em* self, char* text, uint count, int state) => throw new NotImplementedException();
	internal static void* memmove(void* dest, void* src, uint count) => throw new NotImplementedException();
	internal static void free(void* p) => throw new NotImplementedException();
	internal static int isdigit(int c) => throw new NotImplementedException();
	internal static int isspace(int c) => throw new NotImplementedException();
	internal static char* wcstok(char* text, char* delimiters, char** context) => throw new NotImplementedException();
	internal static char* hju(char* text, char* sub) => throw new NotImplementedException();
	internal static void _atexit_m(delegate*<void> function) => throw new NotImplementedException();
	internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> destructor, void* instance) => throw new NotImplementedException();
	internal static void __ExceptionPtrCopy(exception_ptr* dest, exception_ptr* src) => throw new NotImplementedException();
	internal static void __ExceptionPtrDestroy(exception_ptr* self) => throw new NotImplementedException();
}

// operator new and delete: members of Module1, beside its placement forms, so that its calls resolve.
internal unsafe partial class Module1
{
	internal static void* @new(uint size) => throw new NotImplementedException();
	internal static void delete(void* p) => throw new NotImplementedException();
	internal static void delete(void* p, uint size) => throw new NotImplementedException();
}
