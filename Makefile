# make test: builds the library, its stand-ins, the example and the tests, then runs the tests.
# make example: builds and starts the example host.
PACKAGES ?= $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)
RUNNER = $(PACKAGES)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

test:
	dotnet build example/Example.csproj
	dotnet build tests/Sounder.Tests.csproj
	xvfb-run -a mono $(RUNNER) tests/bin/Debug/net48/Sounder.Tests.dll -noshadow -noappdomain

example:
	dotnet build example/Example.csproj
	mono example/bin/Debug/net48/Example.exe

.PHONY: test example
