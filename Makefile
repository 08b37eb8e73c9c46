SOURCES = $(shell find src stubs -name '*.cs')
TESTS = $(wildcard tests/*.cs)

bin/BattleBots.exe: $(SOURCES)
	mkdir -p bin
	mcs -target:winexe -out:$@ -pkg:gtk-sharp-2.0 -r:Mono.Cairo -r:Mono.Posix $(SOURCES)

bin/Tests.dll: bin/BattleBots.exe $(TESTS)
	mcs -target:library -out:$@ -pkg:gtk-sharp-2.0 -pkg:nunit -r:Mono.Cairo -r:bin/BattleBots.exe $(TESTS)

test: bin/Tests.dll
	xvfb-run -a nunit-console -nologo -noshadow -noresult bin/Tests.dll

.PHONY: test
