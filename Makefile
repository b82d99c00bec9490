# make test: builds everything and runs the tests; make run: builds and starts the program.
export MONO_IOMAP = all
export LD_LIBRARY_PATH := $(CURDIR)/stubs/winapi
export PATH := $(CURDIR)/stubs:$(PATH)

LIBS = $(foreach name,advapi32 srclient user32 shell32,stubs/winapi/lib$(name).so)
XUNIT = $${NUGET_PACKAGES:-$$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe

.PHONY: test run

stubs/winapi/lib%.so: stubs/winapi/winapi.c
	gcc -shared -fPIC -Wall -o $@ $<

test: $(LIBS)
	dotnet build tests/Tests.csproj
	HOME=$$(mktemp -d) TMPDIR=$$(mktemp -d) MONO_REGISTRY_PATH=$$(mktemp -d) xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/Tests.dll

run: $(LIBS)
	dotnet build Win/src/Win.csproj
	$$([ -n "$$DISPLAY" ] || echo xvfb-run -a) mono Win/src/bin/Debug/net48/Win.exe
